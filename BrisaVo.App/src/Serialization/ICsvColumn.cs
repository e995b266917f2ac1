/*
 * Column contract: Name and Get write rows, while FindColumnByName followed by Update reads them.
 */
using System.Collections.Generic;

namespace BrisaVo.App.Serialization
{
    public interface ICsvColumn<T>
    {
        string Name { get; }
        string Get(T item);
        void FindColumnByName(List<string> headers);
        void Update(T item, List<string> fields);
    }
}
