/*
 * Obsolete alias that keeps the XSpace name for XUtility.XTimerTable.
 */
using System;

namespace MELMEREN.XSpace
{
    [Obsolete("Use MELMEREN.XUtility.XTimerTable instead")]
    public class XTimerTable : MELMEREN.XUtility.XTimerTable
    {
        public XTimerTable() { }
    }
}
