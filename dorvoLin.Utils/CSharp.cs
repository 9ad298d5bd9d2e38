/*
 * Compiles one C# source file into a library assembly on disk through the CodeDom C# provider and
 * returns a text report. The report lists every compiler diagnostic, and it ends with "Build
 * succeeded" when no errors were reported.
 */
namespace dorvoLin.Utils
{
    using System.IO;
    using System.CodeDom.Compiler;    
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class CSharp
    {               
        // Compile the code from the source file    
        public string Build(string srcFile, string dstFile, string references)
        {            
            CodeDomProvider codeProvider = CodeDomProvider.CreateProvider("CSharp");            
            CompilerParameters ps = new CompilerParameters();

            // Output is a library rather than an executable, written to dstFile and not kept in
            // memory.
            ps.GenerateExecutable = false;
            ps.OutputAssembly = dstFile;
            ps.IncludeDebugInformation = false;
            ps.GenerateInMemory = false;
            ps.WarningLevel = 4;
            ps.TreatWarningsAsErrors = false;
            ps.CompilerOptions = "/optimize";            

            // Each semicolon-separated entry becomes one referenced assembly, so
            // "System.dll;Bot.dll" adds two references.
            List<string> refs = new List<string>(references.Split(';'));

            foreach (string r in refs)
            {                
                ps.ReferencedAssemblies.Add(r);
            }              

            string sourceToCompile = File.ReadAllText(srcFile);
            // Build the file
            CompilerResults results = codeProvider.CompileAssemblyFromSource(ps, sourceToCompile);                        

            // Any errors ??
            string compileResult = "";
            if (results.Errors.Count > 0)
            {
                foreach (CompilerError err in results.Errors)
                {
                    // Warnings and errors each get one line giving position, kind, number and
                    // message.
                    compileResult += "Line number " + err.Line + ", column " + err.Column + ", " + (err.IsWarning ? "Warning" : "Error") + " Number: " + err.ErrorNumber +
                    ", '" + err.ErrorText + ";" + System.Environment.NewLine;
                }
                                
            }

            // No errors !
            if (!results.Errors.HasErrors)
            {
                // HasErrors ignores warnings, so a report with only warnings still ends with this
                // text.
                compileResult += "Build succeeded";
            }

            return compileResult;                            
        }        
    }
}
