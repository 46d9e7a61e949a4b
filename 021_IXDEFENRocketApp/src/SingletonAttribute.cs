/*
 * Marks a class for singleton registration in Container's scan, under InterfaceType or the class
 * itself; it takes precedence over PerRequestAttribute and is inherited.
 */
using System;

using Attribute = System.Attribute;

namespace IXDEFEN.RocketApp
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SingletonAttribute : Attribute
    {
        public SingletonAttribute(Type interfaceType = null)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}
