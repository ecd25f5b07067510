using BrideZo.Data_Access;

namespace BrideZo
{
    public class BaseController<T>
    {
        public string tableName { get; set; }

        public MainData dataAccess = new MainData();
    }
}
