using NUnit.Framework;
using SydaTia;
using Obbera.Module.Measurement.Formula;

namespace Tests
{
    public class MeasurementTests
    {
        static FieldList Fields()
        {
            FieldList fields = new FieldList();
            fields.AddField("ppm CO", "100");
            fields.AddField("% O2", "*10.5");
            fields.AddField("VAR0", "2");
            return fields;
        }

        [Test]
        public void FormulaColumnIsCompiledAndEvaluated()
        {
            FormulaTranslation translation = new FormulaTranslation(null, "[ppm CO] * 21 / (21 - [% O2]) * VAR0", 1);
            Assert.AreEqual("400.0", translation.Load(translation.Compile()).Evaluate(Fields()).Replace(',', '.'));
        }

        [TestCase("[ppm CO] * 21 / (21 - [% O2]) * VAR0", true, 400f)]
        [TestCase("-(1 + 2) * 3", true, -9f)]
        [TestCase("[ppm CO] * (21 -", false, 0f)]
        [TestCase("[ppm CO", false, 0f)]
        [TestCase("[missing] + 1", false, 0f)]
        [TestCase("1 / 0", false, 0f)]
        public void FormulaIsParsed(string formula, bool ok, float expected)
        {
            FormulaInterpreter interpreter = new FormulaInterpreter();
            interpreter.Variables = Fields();
            float result = 0;
            Assert.AreEqual(ok, interpreter.Evaluate(formula, ref result));
            Assert.AreEqual(expected, result, 1e-4);
        }
    }
}
