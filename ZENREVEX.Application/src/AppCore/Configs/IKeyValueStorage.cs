/*
 * Named settings kept as strings, with typed Get overloads that take a fallback value and matching
 * Set overloads; Save persists them.
 */
using System.Drawing;

namespace ZENREVEX.Application.AppCore.Configs
{
    public interface IKeyValueStorage
    {
        string Get(string name);
        string Get(string name, string defaultValue);
        void Set(string name, string value);
        int Get(string name, int defaultValue);
        void Set(string name, int value);
        bool Get(string name, bool defaultValue);
        void Set(string name, bool value);
        Point Get(string name, Point defaultValue);
        void Set(string name, Point value);
        Size Get(string name, Size defaultValue);
        void Set(string name, Size value);
        void Save();
    }

}
