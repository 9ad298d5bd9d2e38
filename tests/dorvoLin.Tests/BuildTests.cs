/*
 * Tests the build and inspection side: bot sources from the checkout are compiled with
 * CSharp.Build into throwaway DLLs, a compiler error is checked for its reported line and code,
 * and Asm is checked for the bot class name, event methods, parameter fields and enum members it
 * reads from a loaded assembly. The assembly attribute turns off parallel runs for every test
 * here, so tests that swap Console.Out never overlap with others.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using dorvoLin.Bots;
using dorvoLin.Utils;
using TraderAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dorvoLin.Tests
{
    static class Repo
    {
        /// <summary>
        /// A path under the checkout, found by walking up from the test's folder to dorvoLin.sln.
        /// </summary>
        public static string File(string relative)
        {
            // Climbs from the test binaries' folder one parent at a time until dorvoLin.sln is
            // there; TrimEnd drops a trailing separator so that GetDirectoryName returns the
            // parent and not the same folder. If no ancestor holds the file, dir ends up null and
            // Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(dir, "dorvoLin.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, relative);
        }

        /// <summary>
        /// Builds a bot source as the terminal does, into a DLL of its own.
        /// </summary>
        public static string Build(string source, out string result)
        {
            // A new GUID name keeps each build from clashing with a DLL that another test already
            // has loaded.
            string dll = Path.Combine(Path.GetTempPath(), "bot_" + Guid.NewGuid().ToString("N") + ".dll");
            // The references are one semicolon-joined string: the Bot assembly, the TraderAPI
            // assembly and the assembly that holds Uri.
            result = new CSharp().Build(source, dll, string.Join(";", typeof(Bot).Assembly.Location, typeof(ITraderAPI).Assembly.Location, typeof(Uri).Assembly.Location));
            return dll;
        }
    }

    public class BuildTests
    {
        [Fact]
        public void BotSourcesBuild()
        {
            foreach (string source in new[] { "bots/BalanceNotifier/NewBot.cs", "bots/GridBot/NewBot.cs" })
            {
                string dll = Repo.Build(Repo.File(source), out string result);
                Assert.EndsWith("Build succeeded", result);
                Assert.True(File.Exists(dll));
            }
        }

        [Fact]
        public void BuildErrorIsReportedWithItsPlace()
        {
            string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(source, "namespace dorvoLin.Bots {\n  public class Broken : Bot {\n    public int X = \"text\";\n  }\n}\n");
            Repo.Build(source, out string result);
            // Multiline lets ^ match at the start of any line of the report, not only the first.
            Assert.Matches(new Regex("^Line number 3, column \\d+, Error Number: CS0029, ", RegexOptions.Multiline), result);
            Assert.DoesNotContain("Build succeeded", result);
        }

        [Fact]
        public void AsmReadsGridBot()
        {
            Asm asm = new Asm();
            asm.Load(Repo.Build(Repo.File("bots/GridBot/NewBot.cs"), out _));
            Assert.Equal("dorvoLin.Bots.NewBot", asm.GetInstanceName());
            // Method names come back as one string joined by Environment.NewLine.
            Assert.Equal(new[] { "OnTick", "OnTimer", "OnStart", "OnStop" }, asm.GetMethodsNames().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            asm.GetFieldsInfo();
            // Fields are queried by index: 0 is Lot, and 3 is TP, whose full name differs from its
            // field name.
            Assert.Equal(4, asm.GetFieldsCount());
            Assert.Equal("Lot", asm.GetFieldName(0));
            Assert.Equal("Lot", asm.GetFieldFullName(0));
            Assert.Equal("Double", asm.GetFieldType(0));
            Assert.Equal(0.1, asm.GetFieldValue(0));
            Assert.Equal(0.1, asm.GetFieldMinValue(0));
            Assert.Equal(1.0, asm.GetFieldMaxValue(0));
            Assert.Equal("TP", asm.GetFieldName(3));
            Assert.Equal("Take Profit", asm.GetFieldFullName(3));
            Assert.Equal("Int32", asm.GetFieldType(3));
            Assert.Equal(5, asm.GetFieldValue(3));
            Assert.Equal(1000.0, asm.GetFieldMaxValue(3));
        }

        [Fact]
        public void AsmReadsSomeBotEnums()
        {
            Asm asm = new Asm();
            asm.Load(typeof(SomeBot).Assembly.Location);
            Assert.Equal("dorvoLin.Bots.SomeBot", asm.GetInstanceName());
            Assert.Equal("OnTick" + Environment.NewLine + "OnStart" + Environment.NewLine + "OnStop", asm.GetMethodsNames());
            asm.GetFieldsInfo();
            Assert.Equal(6, asm.GetFieldsCount());
            Assert.Equal("My integer value", asm.GetFieldFullName(2));
            Assert.Equal(50.0, asm.GetFieldMinValue(2));
            // A field with no Parameter attribute still has its value, and no full name.
            Assert.Null(asm.GetFieldFullName(3));
            Assert.Equal(false, asm.GetFieldValue(3));
            Assert.False(asm.IsEnumField(2));
            Assert.True(asm.IsEnumField(5));
            Assert.Equal("UserType", asm.GetFieldName(5));
            Assert.Equal("DayOfWeek", asm.GetFieldType(5));
            Assert.Equal(DayOfWeek.Tuesday, asm.GetFieldValue(5));
            Assert.Equal(7, asm.GetEnumCount(5));
            Assert.Equal("Friday", asm.GetEnumName(5, 5));
            // GetEnumName and GetEnumValue take the field index first and the member index second.
            Assert.Equal(5, asm.GetEnumValue(5, 5));
            Assert.Equal("ValueType", asm.GetFieldType(4));
            Assert.Equal("Volume", asm.GetEnumName(4, 5));
            Assert.Equal(5, asm.GetEnumValue(4, 5));
        }

        [Fact]
        public void AsmFindsNoBotInALibrary()
        {
            Asm asm = new Asm();
            asm.Load(typeof(ITraderAPI).Assembly.Location);
            // An assembly with no bot class gives an empty name, not null.
            Assert.Equal("", asm.GetInstanceName());
        }
    }
}
