using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CATScanner.Tests
{
    /// <summary>
    /// Reaches the forms' private state and methods, as the forms' own events do.
    /// </summary>
    public static class Forms
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, Members).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static object Get(object target, string name)
        {
            var field = target.GetType().GetField(name, Members);
            return field != null ? field.GetValue(target) : target.GetType().GetProperty(name, Members).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            var field = target.GetType().GetField(name, Members);
            if (field != null) field.SetValue(target, value);
            else target.GetType().GetProperty(name, Members).SetValue(target, value);
        }

        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
