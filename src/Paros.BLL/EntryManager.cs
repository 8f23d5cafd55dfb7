/*
 * Reads and writes an Entries table through DBFactory with parameterized SQL, mapping each row to
 * an EntryItem. Every read resolves the entry's Category column into a full CategoryItem through
 * CategoryMgr.GetCategory followed by GetItem, which costs one extra query per entry. Single-entry
 * reads that match nothing return an EntryItem with default values, not null. Insert, update and
 * delete return ExecuteNonQuery's affected-row count rather than an ID.
 */
using System.Collections.Generic;
using System.Data.Common;
using System;
using Paros.DAL;
using Paros.Domain;

namespace Paros.BLL
{
    public class EntryMgr
    {
        const string SqlSelectEntriesByCategory = "SELECT * FROM Entries WHERE Category = @categoryId";
        const string SqlSelectEntryById = "SELECT * FROM Entries WHERE ID = @id";
        /// <summary>
        /// Picks the row with the highest ID; an empty table yields no row.
        /// </summary>
        const string SqlSelectLastEntry = "SELECT * FROM Entries ORDER BY ID DESC LIMIT 1";
        const string SqlUpdateEntry = "UPDATE Entries SET Name=@title, Content=@content, Category = @category, ModifiedTime=@modifiedTime, ModifiedUser=@modifiedUser WHERE ID=@id";
        const string SqlDeleteEntry = "DELETE FROM Entries WHERE ID=@id";
        /// <summary>
        /// Unlike the category insert, this has no SELECT of the new rowid, so callers only learn
        /// the row count.
        /// </summary>
        const string SqlInsertEntry = "INSERT INTO Entries(Name, Category, Content, ModifiedTime, ModifiedUser) VALUES(@title, @category, @content, @modifiedTime, @modifiedUser)";

        /// <summary>
        /// Runs the entry queries; the CategoryMgr created in each read method has its own factory.
        /// </summary>
        DBFactory factory;

        public EntryMgr()
        {
            factory = new DBFactory();
        }

        #region Query func

        /// <summary>
        /// Builds one EntryItem per matching row, in reader order, and returns an empty list when
        /// the category has no entries.
        /// </summary>
        public IList<EntryItem> GetEntriesByCategory(int categoryId)
        {
            var entries = new List<EntryItem>();
            var cateMgr = new CategoryMgr();

            DbParameter[] parameters = {DBFactory.Instance.CreateParameter()};
            parameters[0].ParameterName = "@categoryId";
            parameters[0].Value = categoryId;

            using (var reader = factory.ExecuteReader(SqlSelectEntriesByCategory, parameters))
            {
                while (reader.Read())
                {
                    var entry = new EntryItem();
                    entry.ID = Convert.ToInt32(reader["ID"]);
                    entry.Title = reader["Name"].ToString();
                    // A Category ID with no matching category makes GetCategory return null, and
                    // GetItem then gives a default CategoryItem.
                    entry.Category = cateMgr.GetItem(cateMgr.GetCategory(Convert.ToInt32(reader["Category"])));
                    entry.ModifiedUser = reader["ModifiedUser"].ToString();
                    DateTime dt = new DateTime();
                    // The stored time is parsed from its string form with the current culture. If
                    // it is null or unparsable, TryParse sets dt to DateTime.MinValue, overwriting
                    // the initial value.
                    DateTime.TryParse(reader["ModifiedTime"].ToString(), out dt);
                    entry.ModifiedTime = dt;
                    entry.Content = reader["Content"].ToString();

                    entries.Add(entry);
                }
            }
            return entries;
        }

        /// <summary>
        /// Returns a default EntryItem when no entry has entryId; callers can't tell this from a
        /// real row except by its field values.
        /// </summary>
        public EntryItem GetEntryById(int entryId)
        {
            var entry = new EntryItem();
            var cateMgr = new CategoryMgr();

            DbParameter[] parameters = {DBFactory.Instance.CreateParameter()};
            parameters[0].ParameterName = "@id";
            parameters[0].Value = entryId;

            using (var reader = factory.ExecuteReader(SqlSelectEntryById, parameters))
            {
                while(reader.Read())
                {
                    entry.ID = Convert.ToInt32(reader["ID"]);
                    entry.Title = reader["Name"].ToString();
                    entry.Category = cateMgr.GetItem(cateMgr.GetCategory(Convert.ToInt32(reader["Category"])));
                    entry.ModifiedUser = reader["ModifiedUser"].ToString();
                    DateTime dt = new DateTime();
                    DateTime.TryParse(reader["ModifiedTime"].ToString(), out dt);
                    entry.ModifiedTime = dt;
                    entry.Content = reader["Content"].ToString();
                }
            }
            return entry;
        }

        /// <summary>
        /// On an empty table the default EntryItem is returned.
        /// </summary>
        public EntryItem GetLastEntry()
        {
            var entry = new EntryItem();
            var cateMgr = new CategoryMgr();

            using (var reader = factory.ExecuteReader(SqlSelectLastEntry, null))
            {
                while (reader.Read())
                {
                    entry.ID = Convert.ToInt32(reader["ID"]);
                    entry.Title = reader["Name"].ToString();
                    entry.Category = cateMgr.GetItem(cateMgr.GetCategory(Convert.ToInt32(reader["Category"])));
                    entry.ModifiedUser = reader["ModifiedUser"].ToString();
                    DateTime dt = new DateTime();
                    DateTime.TryParse(reader["ModifiedTime"].ToString(), out dt);
                    entry.ModifiedTime = dt;
                    entry.Content = reader["Content"].ToString();
                }
            }
            return entry;
        }

        #endregion

        #region Post func

        /// <summary>
        /// Always inserts a new row and ignores item.ID; item.Category must not be null. Returns
        /// the affected-row count, not the new ID, so a caller needing the ID would read it back
        /// through GetLastEntry.
        /// </summary>
        public int SaveEntry(EntryItem item)
        {
            DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter()			                                      
			}; 
            
			parameters[0].ParameterName = "@category";
			parameters[0].Value = item.Category.CategoryID;
			parameters[1].ParameterName = "@title";
			parameters[1].Value = item.Title;
			parameters[2].ParameterName = "@content";
			parameters[2].Value = item.Content;
            parameters[3].ParameterName = "@modifiedUser";
            parameters[3].Value = item.ModifiedUser;
			parameters[4].ParameterName = "@modifiedTime";
			parameters[4].Value = item.ModifiedTime;            
			return factory.ExecuteNonQuery(SqlInsertEntry, parameters);
        }

        /// <summary>
        /// Does the same insert as SaveEntry from separate values instead of an EntryItem.
        /// </summary>
        public int InsertEntry(int cateId, string title, string content, string user, DateTime time)
        {
            DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter()			                                      
			};

            parameters[0].ParameterName = "@category";
            parameters[0].Value = cateId;
            parameters[1].ParameterName = "@title";
            parameters[1].Value = title;
            parameters[2].ParameterName = "@content";
            parameters[2].Value = content;
            parameters[3].ParameterName = "@modifiedUser";
            parameters[3].Value = user;
            parameters[4].ParameterName = "@modifiedTime";
            parameters[4].Value = time;
            return factory.ExecuteNonQuery(SqlInsertEntry, parameters);
        }

        /// <summary>
        /// Overwrites the name, content, category and modified fields of the row whose ID is
        /// item.ID. It returns 0 when no such row exists; item.Category must not be null.
        /// </summary>
        public int UpdateEntry(EntryItem item)
        {
            DbParameter[] parameters = {
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter(),
             DBFactory.Instance.CreateParameter()
			};

            parameters[0].ParameterName = "@category";
            parameters[0].Value = item.Category.CategoryID;
            parameters[1].ParameterName = "@title";
            parameters[1].Value = item.Title;
            parameters[2].ParameterName = "@content";
            parameters[2].Value = item.Content;
            parameters[3].ParameterName = "@modifiedUser";
            parameters[3].Value = item.ModifiedUser;
            parameters[4].ParameterName = "@modifiedTime";
            parameters[4].Value = item.ModifiedTime;
            parameters[5].ParameterName = "@id";
            parameters[5].Value = item.ID;
            return factory.ExecuteNonQuery(SqlUpdateEntry, parameters);
        }

        /// <summary>
        /// Only item.ID is used; the result is 0 when the entry is already gone.
        /// </summary>
        public int DeleteEntry(EntryItem item)
        {
            DbParameter[] parameters = { DBFactory.Instance.CreateParameter()};
            parameters[0].ParameterName = "@id";
            parameters[0].Value = item.ID;
            return factory.ExecuteNonQuery(SqlDeleteEntry, parameters);
        }
        #endregion
    }
}
