/*
 * Plain holder for an index, a source string, a second index and a color name.
 */
using System;

namespace CalmeTo.Models
{
    public class MyMainModel
    {
        public Int32 CurrentIndex { get; set; }

        public string Source { get; set; }
        public Int32 Ind { get; set; }
        public string Color { get; set; }
    }
}
