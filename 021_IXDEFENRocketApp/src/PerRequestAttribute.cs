/*
 * Marks a class for per-request registration in Container's assembly scan, under InterfaceType
 * when given or else the class itself; subclasses inherit it.
 */
using System;

using Attribute = System.Attribute;

namespace IXDEFEN.RocketApp
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PerRequestAttribute : Attribute
    {
        public PerRequestAttribute(Type interfaceType = null)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}
