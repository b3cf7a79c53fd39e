/*
 * Plain data shapes for a record: a Records holds an id, a path and a list of Cells, and each cell
 * is tied to a column id.
 */
using System.Collections.Generic;

public class GridlyRecord
{
    public class Cells
    {
        public string columnId { get; set; }
        public string Value { get; set; }
        public string dependencyStatus { get; set; }
    }

    public class Records
    {
        public string id { get; set; }
        public List<Cells> cells { get; set; }
        public string path { get; set; }
        /// <summary>
        /// Starting cells as an empty list lets callers add cells without a null check.
        /// </summary>
        public Records() { cells = new List<Cells>(); }
    }

    public GridlyRecord()
    {
    }
}
