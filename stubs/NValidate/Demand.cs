// Stands in for NValidate (NValidate.Framework): Demand.That(value, name).IsXxx() throws when a demand fails.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NValidate
{
    /// <summary>Thrown by a failed demand that is neither a null nor a range check.</summary>
    public class DemandFailedException : ArgumentException
    {
        public DemandFailedException(string message, string paramName) : base(message, paramName) { }
    }
}

namespace NValidate.Framework
{
    public static class Demand
    {
        public static Demand<T> That<T>(T value) => new Demand<T>(value, "value");
        public static Demand<T> That<T>(T value, string name) => new Demand<T>(value, name);
    }

    public class Demand<T>
    {
        readonly T value;
        readonly string name;
        internal Demand(T value, string name) { this.value = value; this.name = name; }

        Demand<T> Check(bool ok, string what)
        {
            if (!ok) throw new DemandFailedException(name + " " + what + " (is " + (value == null ? "null" : value.ToString()) + ")", name);
            return this;
        }
        Demand<T> Range(bool ok, string what)
        {
            if (!ok) throw new ArgumentOutOfRangeException(name, value, name + " " + what);
            return this;
        }
        static int Compare(T a, T b) => Comparer<T>.Default.Compare(a, b);

        public Demand<T> IsNotNull()
        {
            if (value == null) throw new ArgumentNullException(name);
            return this;
        }
        public Demand<T> IsNotNullOrEmpty()
        {
            IsNotNull();
            var s = value as string;
            return Check(s != null ? s.Length > 0 : !(value is System.Collections.IEnumerable e) || e.GetEnumerator().MoveNext(), "must not be empty");
        }
        public Demand<T> IsTrue() => Check(Equals(value, true), "must be true");
        public Demand<T> IsEqualTo(T other) => Check(EqualityComparer<T>.Default.Equals(value, other), "must equal " + other);
        public Demand<T> IsNotEqualTo(T other) => Check(!EqualityComparer<T>.Default.Equals(value, other), "must not equal " + other);
        public Demand<T> IsLessThan(T bound) => Range(Compare(value, bound) < 0, "must be less than " + bound);
        public Demand<T> IsLessThanOrEqualTo(T bound) => Range(Compare(value, bound) <= 0, "must be at most " + bound);
        public Demand<T> IsGreaterThanOrEqualTo(T bound) => Range(Compare(value, bound) >= 0, "must be at least " + bound);
        public Demand<T> IsInRange(T min, T max) => Range(Compare(value, min) >= 0 && Compare(value, max) <= 0, "must be in [" + min + ", " + max + "]");
        public Demand<T> IsOneOf(params T[] allowed) => Check(allowed.Contains(value), "must be one of " + string.Join(", ", allowed));
        public Demand<T> IsValid() => Check(value != null && (!typeof(T).IsEnum || Enum.IsDefined(typeof(T), value)), "must be a defined value");
        public Demand<T> Contains(string part) => Check(value is string s && s.Contains(part), "must contain " + part);
    }
}
