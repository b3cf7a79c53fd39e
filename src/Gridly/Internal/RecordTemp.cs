/*
 * Serializable container that pairs a view ID with an action record and a record.
 */
using System;

namespace Gridly.Internal
{
    [Serializable]
    public class RecordTemp
    {
        public string viewID;
        public ActionRecord actionRecord;
        public Record record;
    }
}
