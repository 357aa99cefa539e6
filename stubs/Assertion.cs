// Stands in for NUnit 2's Assertion class, which no served NUnit holds: only the members the
// tests call, each handing on to NUnit 3's Assert.
namespace NUnit.Framework
{
public class Assertion
{
    public static void AssertEquals(object expected, object actual)
    {
	NUnit.Framework.Assert.AreEqual(expected, actual);
    }
    public static void AssertEquals(string message, object expected, object actual)
    {
	NUnit.Framework.Assert.AreEqual(expected, actual, message);
    }
    public static void Assert(bool condition)
    {
	NUnit.Framework.Assert.IsTrue(condition);
    }
    public static void Assert(string message, bool condition)
    {
	NUnit.Framework.Assert.IsTrue(condition, message);
    }
    public static void AssertNotNull(string message, object anObject)
    {
	NUnit.Framework.Assert.IsNotNull(anObject, message);
    }
}
}
