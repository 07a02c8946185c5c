/*
 * A sqlite-net table row storing a string key and value with a group and a creation date, with an
 * auto-incremented Id.
 */
using System;
namespace JalnoTec.Core.Models
{
    public class LocalStore
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Group { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
