using System;
using System.Linq;
using System.Reflection;

namespace MIVELIX.DLL.Example
{
    /// <summary>
    /// Plays a station's COM client: creates MivelixServiceImpl and calls one method of MivelixService
    /// late bound, by name, with the command line's arguments. Example.exe METHOD [ARG ...]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            object service = new MivelixServiceImpl();
            MethodInfo method = typeof(MivelixService).GetMethods()
                .FirstOrDefault(m => args.Length > 0 && m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            if (method == null)
            {
                Console.WriteLine("usage: Example.exe METHOD [ARG ...]  (a MivelixService method and its arguments)");
                return 2;
            }
            object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType)).ToArray();
            try
            {
                Console.WriteLine(method.Invoke(service, values));
                return 0;
            }
            catch (TargetInvocationException ex)
            {
                // A failed COM call reaches the caller as its exception's message.
                Console.WriteLine(ex.InnerException.Message);
                return 1;
            }
        }
    }
}
