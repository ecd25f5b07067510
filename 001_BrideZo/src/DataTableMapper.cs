/*
 * Turns each DataRow into a new T. Through reflection, it copies into every public property the
 * column with the same name, converted with Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

public static class DataTableMapper
{
	public static List<T> ToEntityList<T>(this DataTable table) where T : class, new()
	{
		try
		{
			List<T> list = new List<T>();
			foreach (DataRow dataRow in table.AsEnumerable())
			{
				T val = new T();
				Type type = val.GetType();
				PropertyInfo[] properties = type.GetProperties();
				foreach (PropertyInfo propertyInfo in properties)
				{
					// A missing column, a DBNull value or a failed conversion skips only that
					// property and leaves its default.
					try
					{
						PropertyInfo property = type.GetProperty(propertyInfo.Name);
						property.SetValue(val, Convert.ChangeType(dataRow[propertyInfo.Name], property.PropertyType), null);
					}
					catch
					{
					}
				}
				list.Add(val);
			}
			return list;
		}
		catch
		{
			return null;
		}
	}
}
