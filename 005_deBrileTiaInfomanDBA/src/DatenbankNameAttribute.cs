/*
 * Attaches one database name string to a property; overriding properties in derived classes
 * inherit it.
 */
using System;

namespace de.BrileTia.Infoman.DBA
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DatenbankNameAttribute : System.Attribute
    {
        public DatenbankNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

}
