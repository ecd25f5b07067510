/*
 * Builds a list of new T objects from DataTable rows by copying each column into the public
 * property of the same name. A property whose value cannot be read or converted is skipped and
 * keeps its default. Any other failure makes the method return null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace BrideZo
{
    public static class Helper
    {
        public static List<T> DataTableToList<T>(this DataTable table) where T : class, new()
        {
            try
            {
                List<T> list = new List<T>();

                foreach (DataRow row in table.Rows)
                {
                    T obj = new T();

                    foreach (var prop in obj.GetType().GetProperties())
                    {
                        try
                        {
                            PropertyInfo propertyInfo = obj.GetType().GetProperty(prop.Name);
                            // A missing column throws on the row lookup, and a DBNull value or a
                            // Nullable property type fails in ChangeType; each is caught below.
                            propertyInfo.SetValue(obj, Convert.ChangeType(row[prop.Name], propertyInfo.PropertyType), null);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    list.Add(obj);
                }

                return list;
            }
            catch
            {
                // For example, a null table yields null rather than an exception.
                return null;
            }
        }
    }
}
