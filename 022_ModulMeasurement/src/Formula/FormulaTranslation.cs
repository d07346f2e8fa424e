/*
 * Turns a formula into C# source for a class CompiledFormula implementing FormulaInterface,
 * compiles it in memory and instantiates it. Translate rewrites [column] and VARn into
 * FormulaInterpreter.ToValue look-ups in the evaluated FieldList, Compile wraps that expression in
 * the class, and Load creates the instance from the assembly Compile returned.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using Obbera.UI.Errors;

namespace Obbera.Module.Measurement.Formula
{
    /// <summary>
    /// Translates a formula ([column], VAR0-VAR9, C# arithmetic) into a class implementing FormulaInterface,
    /// compiles it in memory and loads it. Compile errors are shown to the user.
    /// </summary>
    public class FormulaTranslation
    {
        private const int ERROR_COMPILE_FORMULA = 18039;
        private const string CLASS_NAME = "Obbera.Module.Measurement.Formula.CompiledFormula";

        private ResourceManager m_rm;
        private string m_formula;
        private int m_digits;

        public FormulaTranslation(ResourceManager rm, string formula, int digits)
        {
            m_rm = rm;
            m_formula = formula;
            m_digits = digits;
        }

        /// <summary>The C# expression of the formula: [column] and VARn become field look-ups.</summary>
        public string Translate()
        {
            // Bracketed names are replaced first; the VAR rule then matches whole words only, in
            // any case, so "var3" is read as the field VAR3.
            string code = Regex.Replace(m_formula, @"\[([^\]]*)\]", m => Field(m.Groups[1].Value));
            return Regex.Replace(code, @"\bVAR([0-9])\b", m => Field("VAR" + m.Groups[1].Value), RegexOptions.IgnoreCase);
        }

        private static string Field(string name)
        {
            // Backslashes and quotes are escaped so the name forms a valid C# string literal.
            return "FormulaInterpreter.ToValue(fields.GetField(\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"))";
        }

        public Assembly Compile()
        {
            StringBuilder code = new StringBuilder();
            code.Append("using System;\nusing SydaTia;\nnamespace Obbera.Module.Measurement.Formula {\n");
            code.Append("public class CompiledFormula : FormulaInterface {\n");
            code.Append("public string Evaluate(FieldList fields) {\ntry {\n");
            code.Append("double value = (double)(").Append(Translate()).Append(");\n");
            // A NaN or infinite result, or a missing value raising FormatException, yields an
            // empty string; otherwise the number gets m_digits decimals, e.g. 2 digits turn
            // 3.14159 into "3.14".
            code.Append("return double.IsNaN(value) || double.IsInfinity(value) ? string.Empty : value.ToString(\"F").Append(m_digits).Append("\");\n");
            code.Append("} catch (FormatException) { return string.Empty; }\n}\n}\n}\n");

            CompilerParameters parameters = new CompilerParameters();
            parameters.GenerateInMemory = true;
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add(typeof(FormulaInterface).Assembly.Location);
            CompilerResults results;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
                results = provider.CompileAssemblyFromSource(parameters, code.ToString());
            // Warnings are ignored; the first error is shown with message number
            // ERROR_COMPILE_FORMULA and null is returned, so Load must not be called then.
            foreach (CompilerError error in results.Errors)
            {
                if (!error.IsWarning)
                {
                    Error.showErrorText(m_rm, ERROR_COMPILE_FORMULA, error.ErrorText);
                    return null;
                }
            }
            return results.CompiledAssembly;
        }

        public FormulaInterface Load(Assembly assembly)
        {
            // CLASS_NAME must match the namespace and class written by Compile; the result is null
            // if no such type exists or it does not implement FormulaInterface.
            return assembly.CreateInstance(CLASS_NAME) as FormulaInterface;
        }
    }
}
