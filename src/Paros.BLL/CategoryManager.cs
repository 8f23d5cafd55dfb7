/*
 * Reads and writes a Categories table through DBFactory with parameterized SQL, and turns its rows
 * into CategoryItem objects. The DataTable queries add a self-referencing "parent-child" relation
 * from ID to Parent so that callers can walk the hierarchy; if that relation can't be built, an
 * error message is shown and the table is returned without it. The TreeNode overloads turn edits
 * in a WinForms tree into inserts, renames and deletes, reading the CategoryItem held in each
 * node's Tag. Each instance runs commands through its own DBFactory but creates parameters through
 * DBFactory.Instance.
 */
using System.Data;
using System.Data.Common;
using System;
using System.Windows.Forms;
using Paros.DAL;
using Paros.Domain;
using Paros.Utils;

namespace Paros.BLL
{
	public class CategoryMgr
	{
        const string SqlGetAllCategories = "SELECT * FROM Categories";
        const string SqlUpdateCategory = "UPDATE Categories SET Name=@name WHERE ID=@id;SELECT @id";
        const string SqlUpdateCategoryParent = "UPDATE Categories SET Parent=@pid WHERE ID=@id;SELECT @id";
        const string SqlSelectCategory = "SELECT * FROM Categories WHERE ID=@id";
        const string SqlSelectCategoriesByParent = "SELECT * FROM Categories WHERE Parent=@pid";
        /// <summary>
        /// last_insert_rowid() is SQLite's rowid of the row just inserted, so ExecuteScalar yields
        /// the new category's ID.
        /// </summary>
        const string SqlInsertCategory = "INSERT INTO Categories(Name, Parent) VALUES(@name, @parent);SELECT last_insert_rowid() AS RecordID";
        /// <summary>
        /// Removes the category and the rows one level below it; deeper descendants are left unless
        /// DeleteCategory recurses.
        /// </summary>
        const string SqlDeleteCategory = "DELETE FROM Categories WHERE ID=@id OR Parent=@id";
        /// <summary>
        /// Runs every query in this class; one is created per CategoryMgr instance.
        /// </summary>
        DBFactory factory;

		public CategoryMgr()
        {
            factory = new DBFactory();
		}

        /// <summary>
        /// A null row gives a CategoryItem with default values. Name, ID, Description and Count
        /// must be present, and Convert.ToInt32 throws on a DBNull ID or Count. Parent is set only
        /// when it holds a value, so a root keeps CategoryItem's default here, while GetItem(int)
        /// stores -1 instead.
        /// </summary>
        public CategoryItem GetItem(DataRow row) 
        {
            var item = new CategoryItem();
            if (row == null)
                return item;

            item.CategoryName = row["Name"].ToString();
            item.CategoryID = Convert.ToInt32(row["ID"]);
            item.CategoryDescription = row["Description"].ToString();
            item.Count = Convert.ToInt32(row["Count"]);

            if (row["Parent"] != null && !row["Parent"].Equals(DBNull.Value)) 
            {
                item.CategoryParent = Convert.ToInt32(row["Parent"]);
            }

            return item;
        }

        /// <summary>
        /// The query returns only the direct children of parentId, which have no parent row among
        /// them. The row added below stands in for that parent so that the relation's constraints
        /// can hold. For parentId 5, the rows with Parent=5 come back together with an extra row
        /// {ID=5, Parent=null}, whose other columns are left empty.
        /// </summary>
        public DataTable GetCategoriesByParentId(int parentId)
        {
            DbParameter[] parameters = {DBFactory.Instance.CreateParameter()};
            parameters[0].ParameterName = "@pid";
            parameters[0].Value = parentId;
            var dataset = factory.ExecuteDataSet(SqlSelectCategoriesByParent, parameters);

            var datatable = dataset.Tables[0];
            DataRow dr = datatable.NewRow();
            dr["ID"] = parentId;
            dr["Parent"] = DBNull.Value;
            datatable.Rows.Add(dr);
 
            try
            {
                // With constraints on, Add throws if ID values repeat or if a non-null Parent has
                // no matching ID. The catch turns that into a message box.
                dataset.Relations.Add("parent-child", datatable.Columns["ID"], datatable.Columns["Parent"]);
            }
            catch
            {
                MessageHelper.ShowError("Category data are incorrect.");
            }
            return datatable;
        }

        /// <summary>
        /// Every category comes back. For the relation to succeed, roots need a null Parent and
        /// every other Parent must name an existing ID.
        /// </summary>
        public DataTable GetAllCategories()
        {
            var dataset = factory.ExecuteDataSet(SqlGetAllCategories, null);
            var datatable = dataset.Tables[0];
            try
            {
                dataset.Relations.Add("parent-child", datatable.Columns["ID"], datatable.Columns["Parent"]);
            }
            catch
            {
                MessageHelper.ShowError("Category data are incorrect.");
            }
            return datatable;
        }

        /// <summary>
        /// Builds a detached row in a throwaway table whose columns are all strings, so callers get
        /// text values to pass to GetItem(DataRow). It returns null when no category has that id,
        /// and if several rows matched, the last one read would win.
        /// </summary>
        public DataRow GetCategory(int id)
        {
            DataRow row = null;
            var dt = new DataTable();
            dt.Columns.Add("ID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Parent");
            dt.Columns.Add("Description");
            dt.Columns.Add("Count");
            DbParameter[] parameters = { DBFactory.Instance.CreateParameter() };
            parameters[0].ParameterName = "@id";
            parameters[0].Value = id;

            using (var reader = factory.ExecuteReader(SqlSelectCategory, parameters))
            {
                while (reader.Read())
                {
                    row = dt.NewRow();
                    row[0] = reader["ID"];
                    row[1] = reader["Name"];
                    row[2] = reader["Parent"];
                    row[3] = reader["Description"];
                    row[4] = reader["Count"];
                }
            }
            return row;
        }

        /// <summary>
        /// Reads the category straight from the reader. An unknown id returns a default
        /// CategoryItem, and a null Parent becomes -1.
        /// </summary>
        public CategoryItem GetItem(int id)
        {
            CategoryItem item = new CategoryItem();
            DbParameter[] parameters = {DBFactory.Instance.CreateParameter()};
            parameters[0].ParameterName = "@id";
            parameters[0].Value = id;

            using (var reader = factory.ExecuteReader(SqlSelectCategory, parameters))
            {
                while (reader.Read())
                { 
                    item.CategoryID = Convert.ToInt32(reader["ID"]);
                    item.CategoryName = reader["Name"].ToString();
                    item.CategoryParent = (reader["Parent"] == DBNull.Value) ? -1 : Convert.ToInt32(reader["Parent"]);
                    item.CategoryDescription = reader["Description"].ToString();
                    item.Count = Convert.ToInt32(reader["Count"]);
                }
            }
            return item;
        }

		/// <summary>
		/// Returns the new category's ID, taken from the last_insert_rowid() part of the insert.
		/// </summary>
		public int InsertCategory(int parentId, string name)
        {
            DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),	
             DBFactory.Instance.CreateParameter()			                                      
			};

			parameters[0].ParameterName = "@name";
			parameters[0].Value = name;
            parameters[1].ParameterName = "@parent";
            parameters[1].Value = parentId;

            return Convert.ToInt32(factory.ExecuteScalar(SqlInsertCategory, parameters));
        }

        /// <summary>
        /// Moves category id under pid and returns id itself, whether or not any row changed.
        /// </summary>
        public int UpdateCategory(int id, int pid)
        {
            DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),	
             DBFactory.Instance.CreateParameter()			                                      
			};

            parameters[0].ParameterName = "@id";
            parameters[0].Value = id;
            parameters[1].ParameterName = "@pid";
            parameters[1].Value = pid;

            return Convert.ToInt32(factory.ExecuteScalar(SqlUpdateCategoryParent, parameters));
        }

        /// <summary>
        /// A node with no Tag has not been saved yet, so it is inserted under the category in its
        /// parent node's Tag, and the new ID is returned. A tagged node is renamed only when
        /// newValue differs from node.Text, and its ID is returned. In every other case the result
        /// is -1. When newValue is null, node.Text is used, so a tagged node then always yields -1.
        /// </summary>
        public int UpdateCategory(TreeNode node, string newValue)
		{
            int ret = -1;
			DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),	
             DBFactory.Instance.CreateParameter()			                                      
			};

            if (node != null)
            {
                if (newValue == null)
                    newValue = node.Text;
                //insert new
                if (node.Tag == null)
                {
                    // This requires node.Parent to exist and to carry a CategoryItem in its Tag;
                    // otherwise cat is null and reading CategoryID throws.
                    CategoryItem cat = node.Parent.Tag as CategoryItem;

                    parameters[0].ParameterName = "@name";
                    parameters[0].Value = newValue;
                    parameters[1].ParameterName = "@parent";
                    parameters[1].Value = cat.CategoryID;

                    ret = Convert.ToInt32(factory.ExecuteScalar(SqlInsertCategory, parameters));
                }
                else if (node.Tag != null && node.Text != newValue)
                {
                    CategoryItem cat = node.Tag as CategoryItem;
                    
                    parameters[0].ParameterName = "@name";
                    parameters[0].Value = newValue;
                    parameters[1].ParameterName = "@id";
                    parameters[1].Value = cat.CategoryID;

                    ret = Convert.ToInt32(factory.ExecuteScalar(SqlUpdateCategory, parameters));
                }
            }
            return ret;
		}

		//delete the category and those directly under it; deleteRecursive goes on down the child nodes
		public void DeleteCategory(TreeNode node, bool deleteRecursive) 
		{
			// node.Tag must hold a CategoryItem.
			CategoryItem cat = node.Tag as CategoryItem;
            DbParameter[] parameters = { DBFactory.Instance.CreateParameter() };
            parameters[0].ParameterName = "@id";
            parameters[0].Value = cat.CategoryID;
            factory.ExecuteNonQuery(SqlDeleteCategory, parameters);

			// Recursion follows node.Nodes, not the database. For A→B→C, deleting A removes A and
			// B; the call for B then removes C; and the call for C only clears rows whose Parent
			// is C.
			if (deleteRecursive) 
			{
				foreach(TreeNode child in node.Nodes)
				{
					DeleteCategory(child, true);
				}
			}
		}
	}
}
