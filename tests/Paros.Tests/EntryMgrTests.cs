/*
 * Checks EntryMgr round trips, giving each test fresh categories so that per-category lists hold
 * only that test's entries. A fixed time lets the stored timestamps be compared exactly.
 * GetLastEntry can be relied on only because the assembly runs its tests one at a time.
 */
using System;
using Paros.BLL;
using Paros.Domain;
using Xunit;

namespace Paros.Tests
{
    public class EntryMgrTests
    {
        readonly CategoryMgr categories = new CategoryMgr();
        readonly EntryMgr mgr = new EntryMgr();
        readonly DateTime time = new DateTime(2026, 12, 11, 10, 30, 0);

        /// <summary>
        /// Category 1 is the root that the schema creates.
        /// </summary>
        int NewCategory() => categories.InsertCategory(1, Guid.NewGuid().ToString());

        [Fact]
        public void GetEntriesByCategoryReturnsTheCategorysEntriesWithTheirCategory()
        {
            var cat = NewCategory();
            // InsertEntry is expected to return 1 here, not the new id.
            Assert.Equal(1, mgr.InsertEntry(cat, "one", "first", "ann", time));
            Assert.Equal(1, mgr.InsertEntry(cat, "two", "second", "bob", time));
            // An entry in a second category checks that the lookup filters by category.
            mgr.InsertEntry(NewCategory(), "other", "", "ann", time);

            var entries = mgr.GetEntriesByCategory(cat);

            Assert.Equal(2, entries.Count);
            Assert.All(entries, e => Assert.Equal(cat, e.Category.CategoryID));
        }

        [Fact]
        public void GetEntryByIdReadsEveryField()
        {
            var cat = NewCategory();
            mgr.InsertEntry(cat, "title", "content", "ann", time);
            // The id is read back from the list, because InsertEntry returned 1 for both inserts
            // above.
            var id = mgr.GetEntriesByCategory(cat)[0].ID;

            var entry = mgr.GetEntryById(id);

            Assert.Equal(id, entry.ID);
            Assert.Equal("title", entry.Title);
            Assert.Equal("content", entry.Content);
            Assert.Equal("ann", entry.ModifiedUser);
            Assert.Equal(time, entry.ModifiedTime);
            Assert.Equal(cat, entry.Category.CategoryID);
        }

        [Fact]
        public void SaveEntryWritesAnEntryThatGetLastEntryReturns()
        {
            var title = Guid.NewGuid().ToString();
            var item = new EntryItem { Title = title, Content = "c", ModifiedUser = "ann", ModifiedTime = time,
                Category = categories.GetItem(NewCategory()) };

            Assert.Equal(1, mgr.SaveEntry(item));

            // Relies on no other test writing between the save and this read.
            Assert.Equal(title, mgr.GetLastEntry().Title);
        }

        [Fact]
        public void UpdateEntrySavesTheEditedFields()
        {
            mgr.InsertEntry(NewCategory(), "old", "old", "ann", time);
            var entry = mgr.GetLastEntry();
            var cat = NewCategory();
            entry.Title = "new";
            entry.Content = "new content";
            // Moves the entry to a different category, which the saved row must reflect.
            entry.Category = categories.GetItem(cat);
            entry.ModifiedUser = "bob";
            entry.ModifiedTime = time.AddDays(1);

            Assert.Equal(1, mgr.UpdateEntry(entry));

            var saved = mgr.GetEntryById(entry.ID);
            Assert.Equal("new", saved.Title);
            Assert.Equal("new content", saved.Content);
            Assert.Equal(cat, saved.Category.CategoryID);
            Assert.Equal("bob", saved.ModifiedUser);
            Assert.Equal(time.AddDays(1), saved.ModifiedTime);
        }

        [Fact]
        public void DeleteEntryRemovesTheEntry()
        {
            var cat = NewCategory();
            mgr.InsertEntry(cat, "gone", "", "ann", time);
            var entry = mgr.GetLastEntry();

            Assert.Equal(1, mgr.DeleteEntry(entry));

            // Expects an empty list, not null, for a category left without entries.
            Assert.Empty(mgr.GetEntriesByCategory(cat));
        }
    }
}
