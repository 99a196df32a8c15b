using System;

namespace MELMEREN.Documentation
{
    /// <summary>
    /// Settings for searching object candidates: how to match, whether case matters, and an
    /// optional callback that filters results.
    /// </summary>
    public class SearchOptions
    {

        /// <summary>To be used for Object type search.
        /// Match the Search pattern in the candidate using case sensitive or 
        /// an insensitive technique. If true it will the case sensitive
        /// else it will use case insensitive search.
        /// </summary>
        protected bool _matchCase;


        /// <summary>To be used for Object type search.
        /// Specify the property name or field name to search against object
        /// rather than using all the properties.
        /// </summary>        
        protected MatchModes _matchMode;

        /// <summary>To be used for Object type search.
        /// The call back method that needs to be invoked to filter the
        /// search candidate from the supplied object
        /// </summary>
        protected SearchResultFoundCallbackHandler _callBack;
        /// <summary>To be used for Object type search.
        /// Set to true to match the search pattern in the candidate using case sensitive or 
        /// an insensitive technique. If true it will the case sensitive
        /// else it will use case insensitive search.
        /// </summary>
        
        public bool MatchCase
        {
            get
            {
                return _matchCase;
            }
            set
            {
                _matchCase = value;
            }
        }

        /// <summary>To be used for Object type search.
        /// Set the property name or field name to search against object
        /// rather than using all the properties.
        /// </summary>
        public MatchModes MatchMode
        {
            get
            {
                return _matchMode;
            }
            set
            {
                _matchMode = value;
            }
        }

        /// <summary>To be used for Object type search.
        /// Set the call back method that needs to be invoked to filter the
        /// search candidate from the supplied object
        /// </summary>
        public SearchResultFoundCallbackHandler CallBack
        {
            get
            {
                return _callBack;
            }
            set
            {
                _callBack = value;
            }
        }


        /// <summary>
        /// The default constructor for the SearchOptions
        /// </summary>
        public SearchOptions()
            : this(MatchModes.Anywhere, false, null)
        {
        }


        /// <summary>
        /// The constructor for initialising the object of the 
        /// search option class with the apt values
        /// </summary>
        /// <param name="matchMode">How do you want to match </param>
        /// <param name="matchCase">Do you want to match case</param>
        /// <param name="callBack">Do you want some differentiating
        ///  logic or a callback method</param>
        public SearchOptions(MatchModes matchMode, bool matchCase,
            SearchResultFoundCallbackHandler callBack)
        {
            _matchMode = matchMode;
            _matchCase = matchCase;
            _callBack = callBack;
        }



    }
}
