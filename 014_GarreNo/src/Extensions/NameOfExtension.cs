/*
 * XAML markup extension that turns a Binding into the final segment of its property path, as a
 * string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace GarreNo.Extensions
{
    public class NameOfExtension : MarkupExtension
    {
        private readonly PropertyPath propertyPath;

        public NameOfExtension(Binding binding)
        {
            propertyPath = binding.Path;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no dot, LastIndexOf gives -1, so Substring(0) returns the whole path; for
            // example, "A.B.C" gives "C".
            var lastDotIndex = propertyPath.Path.LastIndexOf('.');
            return propertyPath.Path.Substring(lastDotIndex + 1);
        }
    }
}
