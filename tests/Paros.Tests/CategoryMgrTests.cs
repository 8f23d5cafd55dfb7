/*
 * Checks CategoryMgr against the shared database, so each test adds its own categories under the
 * root with GUID names instead of relying on an empty store. The TreeNode trees built by Node play
 * the part of the UI's tree, and each node is tagged with its stored CategoryItem. The tests also
 * pin the return conventions: inserts return new ids, UpdateCategory returns -1 when it does
 * nothing, and missing categories give null rows and empty items.
 */
using System;
using System.Windows.Forms;
using Paros.BLL;
using Paros.Domain;
using Xunit;

// The tests share one database file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Paros.Tests
{
    public class CategoryMgrTests
    {
        const int Root = 1; // the category that the schema creates
        readonly CategoryMgr mgr = new CategoryMgr();

        /// <summary>
        /// A fresh GUID keeps names unique across repeated runs on the same database file.
        /// </summary>
        static string NewName() => Guid.NewGuid().ToString();

        /// <summary>
        /// The children passed here form the node tree that DeleteCategory reads.
        /// </summary>
        TreeNode Node(int id, params TreeNode[] children)
        {
            var item = mgr.GetItem(id);
            return new TreeNode(item.CategoryName, children) { Tag = item };
        }

        [Fact]
        public void GetAllCategoriesRelatesEachCategoryToItsParent()
        {
            var id = mgr.InsertCategory(Root, NewName());

            var table = mgr.GetAllCategories();

            var row = table.Select("ID = " + id)[0];
            // GetParentRow follows the table's parent-child relation, so this checks the relation
            // as well as the stored parent.
            Assert.Equal(Root, Convert.ToInt32(row.GetParentRow("parent-child")["ID"]));
        }

        [Fact]
        public void GetCategoriesByParentIdReturnsTheChildrenUnderARowForTheParent()
        {
            var pid = mgr.InsertCategory(Root, NewName());
            mgr.InsertCategory(pid, NewName());
            mgr.InsertCategory(pid, NewName());

            var table = mgr.GetCategoriesByParentId(pid);

            // The three rows are the parent itself plus its two children, so the relation can hang
            // the children under the parent's row.
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(2, table.Select("ID = " + pid)[0].GetChildRows("parent-child").Length);
        }

        [Fact]
        public void InsertCategoryReturnsTheNewId()
        {
            var name = NewName();

            var id = mgr.InsertCategory(Root, name);

            Assert.Equal(name, mgr.GetItem(id).CategoryName);
        }

        [Fact]
        public void GetCategoryAndGetItemReadOneCategory()
        {
            var name = NewName();
            var id = mgr.InsertCategory(Root, name);

            var item = mgr.GetItem(mgr.GetCategory(id));

            Assert.Equal(id, item.CategoryID);
            Assert.Equal(name, item.CategoryName);
            Assert.Equal(Root, item.CategoryParent);
            // A category that was just inserted is expected to have a Count of 0.
            Assert.Equal(0, item.Count);
            // The root has no parent, and GetItem reports that as -1.
            Assert.Equal(-1, mgr.GetItem(Root).CategoryParent);
        }

        [Fact]
        public void AMissingCategoryGivesNoRowAndAnEmptyItem()
        {
            Assert.Null(mgr.GetCategory(int.MaxValue));
            Assert.Equal(0, mgr.GetItem(int.MaxValue).CategoryID);
            // A null row gives an item with default fields instead of an exception.
            Assert.Null(mgr.GetItem((System.Data.DataRow)null).CategoryName);
        }

        [Fact]
        public void UpdateCategoryInsertsANodeWithoutTagUnderItsParentNode()
        {
            var parent = Node(mgr.InsertCategory(Root, NewName()));
            var node = new TreeNode(NewName());
            parent.Nodes.Add(node);

            // The node has no Tag and the name is null, so the node's Text is inserted under the
            // category tagged on its parent node.
            var id = mgr.UpdateCategory(node, null);

            var item = mgr.GetItem(id);
            Assert.Equal(node.Text, item.CategoryName);
            Assert.Equal(((CategoryItem)parent.Tag).CategoryID, item.CategoryParent);
        }

        [Fact]
        public void UpdateCategoryRenamesATaggedNode()
        {
            var id = mgr.InsertCategory(Root, NewName());
            var name = NewName();

            Assert.Equal(id, mgr.UpdateCategory(Node(id), name));
            Assert.Equal(name, mgr.GetItem(id).CategoryName);
        }

        [Fact]
        public void UpdateCategoryReturnsMinusOneForANullNodeOrAnUnchangedName()
        {
            var node = Node(mgr.InsertCategory(Root, NewName()));

            Assert.Equal(-1, mgr.UpdateCategory(null, NewName()));
            Assert.Equal(-1, mgr.UpdateCategory(node, node.Text));
            // A tagged node with a null name is also expected to be left alone.
            Assert.Equal(-1, mgr.UpdateCategory(node, null));
        }

        [Fact]
        public void UpdateCategoryMovesACategoryToAnotherParent()
        {
            var id = mgr.InsertCategory(Root, NewName());
            var pid = mgr.InsertCategory(Root, NewName());

            Assert.Equal(id, mgr.UpdateCategory(id, pid));
            Assert.Equal(pid, mgr.GetItem(id).CategoryParent);
        }

        [Fact]
        public void DeleteCategoryWithoutRecursionDeletesTheCategoryAndItsChildrenOnly()
        {
            var a = mgr.InsertCategory(Root, NewName());
            var b = mgr.InsertCategory(a, NewName());
            var c = mgr.InsertCategory(b, NewName());

            // Only a and its direct child node b are deleted; c stays even though its parent b is
            // gone.
            mgr.DeleteCategory(Node(a, Node(b, Node(c))), false);

            Assert.Null(mgr.GetCategory(a));
            Assert.Null(mgr.GetCategory(b));
            Assert.NotNull(mgr.GetCategory(c));
            mgr.DeleteCategory(Node(c), false); // leaves no category without its parent
        }

        [Fact]
        public void DeleteCategoryWithRecursionDeletesTheSubtree()
        {
            var a = mgr.InsertCategory(Root, NewName());
            var b = mgr.InsertCategory(a, NewName());
            var c = mgr.InsertCategory(b, NewName());
            var d = mgr.InsertCategory(c, NewName());

            // d is not in the node tree passed here, yet the test expects it gone, so the
            // recursive delete reaches past the given nodes.
            mgr.DeleteCategory(Node(a, Node(b, Node(c))), true);

            Assert.Null(mgr.GetCategory(c));
            Assert.Null(mgr.GetCategory(d));
        }
    }
}
