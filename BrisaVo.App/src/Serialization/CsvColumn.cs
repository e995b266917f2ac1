/*
 * Binds one CSV column to a property of T and converts its values with a serializer picked by the
 * property's type. Get writes the property as text. FindColumnByName must see the header row
 * before Update reads that column's field from a row.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace BrisaVo.App.Serialization
{
    /// <summary>
    /// One CSV column bound to a property of T; its header is the property name.
    /// </summary>
    public class CsvColumn<T> : ICsvColumn<T>
    {
        private readonly PropertyInfo _property;
        private readonly IValueSerializer _serializer;
        private int _index;

        public CsvColumn(Expression<Func<T, object>> property)
        {
            // A value-type property in a Func<T, object> is wrapped in a Convert node, so that
            // node is unwrapped first.
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            _property = (PropertyInfo)((MemberExpression)body).Member;
            _serializer = new ValueSerilizerFactory().Find(_property.PropertyType);
        }

        public string Name => _property.Name;

        public string Get(T item)
        {
            return _serializer.Serialize(_property.GetValue(item));
        }

        public void FindColumnByName(List<string> headers)
        {
            // A header missing from the row gives -1, and Update then throws when it reads
            // fields[-1].
            _index = headers.IndexOf(Name);
        }

        public void Update(T item, List<string> fields)
        {
            _property.SetValue(item, _serializer.Deserialize(fields[_index]));
        }
    }
}
