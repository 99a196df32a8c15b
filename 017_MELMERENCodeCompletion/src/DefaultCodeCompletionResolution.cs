using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// Represents a default implementation of <see cref="ICodeCompletionResolution"/>.
    /// </summary>
    [DebuggerStepThrough()]
    public class DefaultCodeCompletionResolution : ICodeCompletionResolution
    {

        /// <summary>
        /// Stays null until the first accepted object, so an empty resolution allocates no
        /// dictionary; Count, the indexer and enumeration all treat null as empty.
        /// </summary>
        private Dictionary<string, DefaultCodeCompletionNameResolution> data;

        #region Methods

        /// <summary>
        /// Resets the resolution to an empty resolution.
        /// </summary>
        public void Clear()
        {
            this.data = null;
            // The representant goes back to the shared empty resolution so callers never see null
            // after a clear.
            this.representant = DefaultResolutions.EmptyNameResolution;
        }

        /// <summary>
        /// Adds a <see cref="ICodeCompletionObject"/> to the resolution.
        /// </summary>
        /// <param name="ccObject">The non-<see langword="null"/> <see cref="ICodeCompletionObject"/>
        /// to add to the resolution.</param>
        /// <param name="addController">An <see cref="IAddController"/> object that controls
        /// the addition.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="ccObject"/> is <see langword="null"/>-or-
        /// <paramref name="addController"/> is <see langword="null"/>.
        /// </exception>
        /// <remarks>
        /// This method can be used by a <see cref="ICodeCompletionResolver"/> object to add
        /// <see cref="ICodeCompletionObject"/> to the result.
        /// </remarks>
        public void Add(ICodeCompletionObject ccObject, IAddController addController)
        {

            if (ccObject == null)
                throw new ArgumentNullException("ccObject");

            if (addController == null)
                throw new ArgumentNullException("addController");

            string name = ccObject.Name;
            DefaultCodeCompletionNameResolution nameResolution;
            TypeSubstitutionMap substitutionMap;

            // Read once into a local so the null test and later use see the same dictionary.
            var dataVariable = this.data;
            if (dataVariable != null)
            {

                // Already initialized, try get existent object.
                dataVariable.TryGetValue(name, out nameResolution);

                // Determine whether we should or shouldn't add.
                if (!addController.AddControl(ccObject, nameResolution, out substitutionMap))
                    // Rejected!
                    return;

                // First accepted object for this name in an already initialized table: the name
                // resolution is created with the controller's creation key, which later
                // controllers compare against.
                if (nameResolution == null)
                {

                    // Build name resolution.
                    nameResolution = new DefaultCodeCompletionNameResolution(addController.CreationKey);

                    // Add to table.
                    dataVariable.Add(name, nameResolution);

                }

            }
            else
            {

                // Determine whether we should or shouldn't add.
                if (!addController.AddControl(ccObject, null, out substitutionMap))
                    // Rejected!
                    return;

                // Allocate objects.
                dataVariable = new Dictionary<string, DefaultCodeCompletionNameResolution>();
                nameResolution = new DefaultCodeCompletionNameResolution(addController.CreationKey);

                // Add to table.
                dataVariable.Add(name, nameResolution);

                // Represent.
                this.representant = nameResolution;

                // Write field.
                this.data = dataVariable;

            }

            // Add.
            nameResolution.Add(ccObject, substitutionMap);

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of names in the resolution.
        /// </summary>
        public int Count
        {
            get
            {

                var dataVariable = this.data;
                if (dataVariable == null)
                    return 0;

                return dataVariable.Count;

            }
        }

        /// <summary>
        /// Gets an <see cref="ICodeCompletionNameResolution"/> that represents a representant for the resolution.
        /// This property returns an empty resolution if the resolution is empty.
        /// </summary>
        public ICodeCompletionNameResolution Representant
        {
            get { return this.representant; }
        }
        private ICodeCompletionNameResolution representant = DefaultResolutions.EmptyNameResolution;

        /// <summary>
        /// Gets a <see cref="ICodeCompletionNameResolution"/> for a specified name.
        /// This property returns an empty resolution if there is no match.
        /// </summary>
        public ICodeCompletionNameResolution this[string name]
        {
            get
            {

                if (name == null)
                    throw new ArgumentNullException("name");

                var dataVariable = this.data;
                if (dataVariable == null)
                    return DefaultResolutions.EmptyNameResolution;

                DefaultCodeCompletionNameResolution nameResolution;
                if (!dataVariable.TryGetValue(name, out nameResolution))
                    return DefaultResolutions.EmptyNameResolution;

                return nameResolution;

            }
        }

        #endregion

        #region Interface Members

        #region ICodeCompletionResolution

        /// <summary>
        /// Returns an <see cref="IEnumerator"/> object that iterates through the
        /// <see cref="ICodeCompletionResolution"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that iterates through the
        /// <see cref="ICodeCompletionResolution"/>.</returns>
        public IEnumerator<ICodeCompletionNameResolution> GetEnumerator()
        {

            // Enumerates names in dictionary order, which is not insertion order in general.
            var d = this.data;
            if (d != null)
            {
                foreach (var n in d.Values)
                {
                    yield return n;
                }
            }

        }

        #endregion

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #endregion

        #region Nested Types

        /// <summary>
        /// Represents an object that controls what <see cref="ICodeCompletionObject"/> to add to a
        /// <see cref="DefaultCodeCompletionResolution"/>.
        /// </summary>
        public interface IAddController
        {

            /// <summary>
            /// Gets an object that uniquely identifies the creator of this controller.
            /// This value is used in the creation of <see cref="DefaultCodeCompletionNameResolution"/> objects
            /// that in turn return this value in the
            /// <see cref="DefaultCodeCompletionNameResolution.CreationKey"/> property.
            /// </summary>
            object CreationKey { get; }

            /// <summary>
            /// Determines whether to add a <see cref="ICodeCompletionObject"/>.
            /// </summary>
            /// <param name="ccObject">The <see cref="ICodeCompletionObject"/> that is a candidate for addition.</param>
            /// <param name="resolution">The <see cref="DefaultCodeCompletionNameResolution"/> that has already been
            /// added to the result.</param>
            /// <param name="map">When this method returns <see langword="true"/>, the
            /// <see cref="TypeSubstitutionMap"/> that applies to the <see cref="ObjectResolutionItem"/>
            /// that the <see cref="DefaultCodeCompletionResolution.Add"/> method will add.</param>
            /// <returns><see langword="true"/> if the <paramref name="ccObject"/>
            /// is supposed to be added to the resolution; otherwise, <see langword="false"/>.</returns>
            bool AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map);
        }

        #endregion
    }
}
