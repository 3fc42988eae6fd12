/*
 * Compiles C# source text into an in-memory class library and then calls a method of a type in it
 * by name. Compile must succeed before Run is called, because Run reads the assembly field that
 * Compile sets. The class can be used from another AppDomain, and PrintDomain writes which domain
 * the object runs in.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;

namespace Gestor
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets code in another AppDomain call this object through a
    /// proxy, so the compiled assembly is loaded in the domain where the object lives.
    /// </summary>
    public class Compiler : System.MarshalByRefObject
    {
        // Here's our field in which we save the assembly after compilation.
        // (Non-Serializable)
        private Assembly assembly;

        public void PrintDomain()
        {
            Console.WriteLine("Object is executing in AppDomain \"{0}\"",
                              AppDomain.CurrentDomain.FriendlyName);
        }

        // Compile the code. Returns true on success. If false, no assembly
        // is available.
        public bool Compile(string code)
        {
            // Create a code provider
            // This class implements the 'CodeDomProvider' class as its base. All of the current .Net languages (at least Microsoft ones)
            // Come with CodeDom providers. In this case we are using the C# provider.

            CSharpCodeProvider provider = new CSharpCodeProvider();

            // Setup our compiler parameters
            CompilerParameters cp = new CompilerParameters();
            // Generate a class library, as opposed to an executable


            cp.GenerateInMemory = true;
            cp.GenerateExecutable = false;
            // Add an assembly reference
            cp.ReferencedAssemblies.Add("system.dll");

            // Invoke compilation

            CompilerResults cr = provider.CompileAssemblyFromSource(cp, code);


            // The field is cleared when compilation fails, so an assembly from an earlier
            // successful call is never kept. The error list is dropped, and callers only get
            // false.
            if (cr.Errors.HasErrors)
            {

                this.assembly = null;
            }
            else
            {
                // Save the assembly for execution
                this.assembly =cr.CompiledAssembly;

            }

            return this.assembly != null;
        }

        /// <summary>
        /// Run needs a successful Compile first. If typeName is not found, GetType returns null and
        /// the InvokeMember call throws.
        /// </summary>
        public object Run(string typeName, string methodName, object[] args)
        {

            return assembly.GetType(typeName).InvokeMember(methodName,
                                        BindingFlags.InvokeMethod,
                                        null,
                                        assembly,
                                        args);
        }


    }
}
