/*
 * Reads typed column values from a DataRow with Convert.ChangeType, so an integer column can be
 * read as a string or another numeric type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelvoTro.Utilities
{
    public static class DataExtension
    {
        public static T ReadCol<T>(this DataRow row, string name)
        {
            // A missing column or a DBNull value throws KeyNotFoundException; the overload below
            // returns defaultVal in those cases.
            if (!row.Table.Columns.Contains(name) || row.IsNull(name))
                throw new KeyNotFoundException($"列[{name}]为空");
            return (T)Convert.ChangeType(row[name], typeof(T));
        }
        public static T ReadCol<T>(this DataRow row, string name, T defaultVal)
        {
            if (!row.Table.Columns.Contains(name) || row.IsNull(name))
                return defaultVal;
            return (T)Convert.ChangeType(row[name], typeof(T));
        }
    }
}
