using BrideZo.Data_Access;

namespace BrideZo
{
    public class BaseController<T>
    {
        public string tableName { get; set; }

        public MainData dataAccess = new MainData();
    }

    /// <summary>
    /// A controller whose records of type T live in one table of the local database, named by
    /// OnTableChecked once the table is known to exist.
    /// </summary>
    public class BaseMongoController<T> : BaseController<T>
    {
        public MainData Database => dataAccess;

        public string GetTableName() => tableName;

        public void OnTableChecked(string table) => tableName = table;
    }
}
