/*
 * Reads a C header named on the command line, parses it into a logical header, drops entities
 * matching the remaining arguments as ignore globs, and prints each group of entity names and then
 * two declarations per returning function. Static collaborators are assigned before parsing, so
 * the parser, renderer and filter are wired up before any of them run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelreNor.Code;
using BelreNor.Code.Transoformations;
using BelreNor.Code.Types;
using BelreNor.Parsers;
using BelreNor.Parsers.Utils;

namespace BelreNor.Example
{
    /// <summary>
    /// Prints the logical view of a C header, less what the given ignore globs filter out.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Without a header path there is nothing to parse, so usage goes to standard error and
            // the exit code is 1.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- path/to/file.h [ignore-glob ...]");
                return 1;
            }

            // The same parser instance is shared by the renderer and the logical parser.
            CFileParser c_parser = new CFileParser(new OptionParser());
            CodeRenderer.CFileParser = c_parser;
            ReturnerFunctionPrototype.CodeRenderer = new CodeRenderer();
            LogicalCFilter.Globber = new FileGlobber();

            LogicalCHeader header = new LogicalCFileParser(c_parser, new CParserUtils()).ParseHeaderFileContents(File.ReadAllText(args[0]));
            // Every argument after the header path is an ignore glob, so `file.h "foo_*" "bar"`
            // passes ["foo_*", "bar"], and a bare `file.h` passes an empty array.
            new LogicalCFilter().ApplyIgnoreFilter(header, args.Skip(1).ToArray());

            print("includes", header.IncludedHeaderFiles);
            print("typedefs", header.DeclaredTypes.Select(t => t.Name));
            print("constants", header.DeclaredConstants.Select(c => c.Name));
            print("extern variables", header.ExternedVariables.Select(v => v.Name));
            print("services", header.Services.Select(f => f.ToString()));
            print("getter/setter pairs", header.GetterSetterPairs.Select(p => p.Name));
            print("returners", header.ReturningFunctions.Select(f => f.ToString()));

            // Each returning function gets a blank line followed by its declaration and its
            // returns-function declaration.
            foreach (ReturnerFunctionPrototype returner in header.ReturningFunctions)
            {
                Console.WriteLine();
                Console.WriteLine(returner.CreateDeclaration());
                Console.WriteLine(returner.CreateReturnsFunctionDeclaration());
            }
            return 0;
        }

        /// <summary>
        /// An empty sequence still prints its title, followed by ": " and nothing else.
        /// </summary>
        private static void print(string title, IEnumerable<string> names)
        {
            Console.WriteLine(title + ": " + string.Join(", ", names));
        }
    }
}
