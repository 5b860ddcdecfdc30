// Stand-in for Ninject.Parameters: a constructor argument given by parameter name or by type.
using System;
using System.Reflection;

namespace Ninject.Parameters
{
    public class ConstructorArgument
    {
        private readonly string _name;
        private readonly Type _type;

        public object Value { get; }

        public ConstructorArgument(string name, object value) { _name = name; Value = value; }

        public ConstructorArgument(Type type, object value) { _type = type; Value = value; }

        public bool Matches(ParameterInfo parameter) =>
            _name != null ? parameter.Name == _name : parameter.ParameterType == _type;
    }
}
