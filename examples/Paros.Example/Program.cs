/*
 * Runs the category and entry managers through a fixed sequence against the configured database
 * and prints what each call returns. Categories are created, renamed and moved, and the tree is
 * printed. Entries are then saved, read back, edited and deleted inside Notes. Last, Manuals and
 * its subtree are deleted and the tree is printed again. Each step reuses ids from earlier steps,
 * so the order matters.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Paros.BLL;
using Paros.Domain;

namespace Paros.Example
{
    // Calls CategoryMgr and EntryMgr as the program that shows the tree would, and prints each result.
    static class Program
    {
        const int Root = 1; // the category that a new database starts with
        static readonly CategoryMgr categories = new CategoryMgr();
        static readonly EntryMgr entries = new EntryMgr();

        static void Main()
        {
            var docs = categories.InsertCategory(Root, "Docs");
            Console.WriteLine("InsertCategory(Docs): " + docs);
            var notesNode = new TreeNode("Notes");
            // Node(Root) builds a fresh node whose Tag holds the root's CategoryItem; adding Notes
            // to it gives UpdateCategory a tagged parent to read.
            Node(Root).Nodes.Add(notesNode);
            // Notes has no Tag and the name is null, which the tests show makes UpdateCategory
            // insert it under the parent node's category and return the new id.
            var notes = categories.UpdateCategory(notesNode, null);
            Console.WriteLine("UpdateCategory(new node Notes): " + notes);
            var drafts = categories.InsertCategory(notes, "Drafts");
            Console.WriteLine("InsertCategory(Drafts under Notes): " + drafts);
            // Node(docs) is tagged with the stored item, so passing a new name renames the
            // category rather than inserting one.
            Console.WriteLine("UpdateCategory(rename Docs to Manuals): " + categories.UpdateCategory(Node(docs), "Manuals"));
            Console.WriteLine("UpdateCategory(move Drafts under Manuals): " + categories.UpdateCategory(drafts, docs));
            PrintTree();

            Console.WriteLine("InsertEntry: " + entries.InsertEntry(notes, "Welcome", "The first entry.", "paros", DateTime.Now));
            var entry = new EntryItem { Title = "Shopping", Content = "Milk", ModifiedUser = "paros",
                ModifiedTime = DateTime.Now, Category = categories.GetItem(notes) };
            Console.WriteLine("SaveEntry: " + entries.SaveEntry(entry));
            // Reads the saved entry back to get its database ID, which SaveEntry's return value
            // does not give.
            entry = entries.GetLastEntry();
            Print("GetLastEntry", entry);
            entry.Content = "Milk, bread";
            entry.ModifiedTime = DateTime.Now;
            Console.WriteLine("UpdateEntry: " + entries.UpdateEntry(entry));
            foreach (var item in entries.GetEntriesByCategory(notes))
                Print("GetEntriesByCategory(Notes)", item);
            Print("GetEntryById(" + entry.ID + ")", entries.GetEntryById(entry.ID));
            Console.WriteLine("DeleteEntry: " + entries.DeleteEntry(entry));

            var manualsNode = Node(docs);
            // DeleteCategory works from the node tree it is given, so Drafts is attached as a
            // child node of Manuals before the recursive delete.
            manualsNode.Nodes.Add(Node(drafts));
            categories.DeleteCategory(manualsNode, true);
            Console.WriteLine("DeleteCategory(Manuals and its subtree)");
            PrintTree();
        }

        static TreeNode Node(int id)
        {
            var item = categories.GetItem(id);
            // The Tag carries the CategoryItem that marks this node as an existing category.
            return new TreeNode(item.CategoryName) { Tag = item };
        }

        static void PrintTree()
        {
            Console.WriteLine("GetAllCategories:");
            // Only rows without a parent start the walk; every other row is reached through the
            // parent-child relation, two spaces deeper per level.
            foreach (DataRow row in categories.GetAllCategories().Select("[Parent] IS NULL"))
                PrintTree(row, "  ");
        }

        static void PrintTree(DataRow row, string indent)
        {
            Console.WriteLine(indent + row["Name"] + " (" + row["ID"] + ")");
            foreach (var child in row.GetChildRows("parent-child"))
                PrintTree(child, indent + "  ");
        }

        static void Print(string call, EntryItem entry)
        {
            // Needs entry.Category to be set, because it reads the category's name.
            Console.WriteLine(call + ": " + entry.ID + " " + entry.Title + " [" + entry.Category.CategoryName + "] "
                + entry.Content + " (" + entry.ModifiedUser + ", " + entry.ModifiedTime + ")");
        }
    }
}
