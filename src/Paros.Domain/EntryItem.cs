/*
 * Holds one entry's fields, with its category carried as a whole CategoryItem instead of an id.
 */
using System;

namespace Paros.Domain
{
    public class EntryItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public CategoryItem Category { get; set; }
        public string ModifiedUser { get; set; }
        public DateTime ModifiedTime { get; set; }
        public string Content { get; set; }
    }
}
