// Stand-in for the TestFairy session recorder (TestFairyUnity): nothing is recorded.
using System;

namespace TestFairyUnity
{
    public static class TestFairy
    {
        public static void begin(string appToken)
        {
            Console.WriteLine("TestFairy session not recorded (stand-in)");
        }
    }
}
