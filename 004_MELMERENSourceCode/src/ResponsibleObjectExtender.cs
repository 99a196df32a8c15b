/*
 * Immutable wrapper that attaches an origin location and ResponsibleObjectCharacteristics to any
 * object, implementing IExtendedResponsibleObject. CodeLocation's ResponsibleObject returns the
 * wrapped object, and ResponsibleObjectOrigin anchors its local line and column conversions. The
 * characteristics flags let FileLocater and the searchers skip the region.
 */
using System;

namespace MELMEREN.SourceCode
{
	public class ResponsibleObjectExtender : IExtendedResponsibleObject
	{
        private readonly object responsibleObject;
        private readonly Location origin;
        private readonly ResponsibleObjectCharacteristics characteristics;

        /// <summary>
        /// Characteristics default to None, and originCharacter becomes the origin's column.
        /// </summary>
        public ResponsibleObjectExtender(object responsibleObject, int originCharacter, int originLine)
            : this(responsibleObject, new Location(originCharacter, originLine), ResponsibleObjectCharacteristics.None)
        {}

        public ResponsibleObjectExtender(object responsibleObject, Location origin)
            : this(responsibleObject, origin, ResponsibleObjectCharacteristics.None)
        {}

        public ResponsibleObjectExtender(object responsibleObject, int originCharacter,
            int originLine, ResponsibleObjectCharacteristics characteristics) 
            : this(responsibleObject, new Location(originCharacter, originLine), characteristics)
        {}

        public ResponsibleObjectExtender(object responsibleObject, Location origin, 
            ResponsibleObjectCharacteristics characteristics)
        {
            this.responsibleObject = responsibleObject;
            this.origin = origin;
            this.characteristics = characteristics;
        }

        public object Object 
        { 
            get 
            {
                return responsibleObject;
            }
        }

        public Location Origin
        { 
            get
            {
                return origin;
            }
        }

        public ResponsibleObjectCharacteristics Characteristics
        { 
            get
            {
                return characteristics;
            }
        }
    }
}
