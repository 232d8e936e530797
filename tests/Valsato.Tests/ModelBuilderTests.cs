/*
 * Runs the Valsato.Model.Builder executable under mono as a child process, in a temporary folder
 * holding a copy of Sample.wimd, and checks its exit code, its printed output and the files it
 * writes. The constructor makes the folder and copies the model in, and Dispose deletes the folder
 * with every output. Generated C# is compiled in-process with CodeDOM and used through reflection;
 * generated Visual Basic is compiled by the .NET SDK's vbc.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Valsato.TeamSystem.Model;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The command line of Valsato.Model.Builder, run as a user runs it, in a folder holding the sample model.
	/// </summary>
	public class ModelBuilderTests : IDisposable
	{
		/// <summary>
		/// The folder is "model" plus the first 8 hex digits of a new GUID, so two test instances
		/// never write into the same folder.
		/// </summary>
		readonly string _folder = Path.Combine(Path.GetTempPath(), "model" + Guid.NewGuid().ToString("N").Substring(0, 8));

		public ModelBuilderTests()
		{
			Directory.CreateDirectory(_folder);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.wimd"), Path.Combine(_folder, "Sample.wimd"));
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// The exit code and what the builder printed.
		/// </summary>
		Tuple<int, string> Build(string arguments)
		{
			// The executable path is quoted so a base directory with spaces stays one argument,
			// and the working directory makes relative names such as Sample.wimd resolve inside
			// the temporary folder.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Valsato.Model.Builder.exe") + "\" " + arguments)
			{
				WorkingDirectory = _folder,
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			using (Process builder = Process.Start(start))
			{
				// All output is read before WaitForExit; waiting first could leave the builder
				// blocked on a full output pipe.
				string output = builder.StandardOutput.ReadToEnd();
				builder.WaitForExit();
				return Tuple.Create(builder.ExitCode, output);
			}
		}

		string InFolder(string name)
		{
			return Path.Combine(_folder, name);
		}

		[Fact]
		public void ShowsItsHelp()
		{
			Tuple<int, string> result = Build("-h");
			Assert.Equal(0, result.Item1);
			Assert.StartsWith("Command line arguments:", result.Item2);
		}

		[Fact]
		public void GeneratesCSharpThatCompilesAndWrapsAWorkItem()
		{
			Assert.Equal(0, Build("-model Sample.wimd -code cs -output Model.cs").Item1);
			CompilerParameters parameters = new CompilerParameters { OutputAssembly = InFolder("Model.dll") };
			// The generated code uses WorkItem and FieldAttribute, so it needs the
			// Valsato.TeamSystem assembly as a reference to compile.
			parameters.ReferencedAssemblies.Add(typeof(Valsato.TeamSystem.WorkItem).Assembly.Location);
			CompilerResults compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(parameters, InFolder("Model.cs"));
			// Only errors fail the test; warnings are allowed.
			Assert.Empty(compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
			Type bug = compiled.CompiledAssembly.GetType("Alpha.WorkItems.Bug");
			PropertyInfo priority = bug.GetProperty("Priority");
			// An integer field becomes a nullable int property, and the read-only ID field gets no
			// setter.
			Assert.Equal(typeof(int?), priority.PropertyType);
			Assert.Equal("Microsoft.VSTS.Common.Priority", priority.GetCustomAttribute<FieldAttribute>().ReferenceName);
			Assert.False(bug.GetProperty("ID").CanWrite);
			Assert.Equal(typeof(string), bug.GetProperty("Title").PropertyType);

			using (StandInServer standIn = new StandInServer())
			{
				// The wrapper is built around item 1: reading Priority gives that item's 1, and
				// setting 3 must reach the wrapped WorkItem itself.
				object wrapper = Activator.CreateInstance(bug, standIn.Connect().FindWorkItem(1));
				Assert.Equal(1, priority.GetValue(wrapper));
				priority.SetValue(wrapper, 3);
				Assert.Equal(3, ((Valsato.TeamSystem.WorkItem)bug.GetProperty("WorkItem").GetValue(wrapper))["Priority"]);
			}
		}

		[Fact]
		public void GeneratesValidVisualBasic()
		{
			Assert.Equal(0, Build("-model Sample.wimd -code vb").Item1);
			// The SDK's Visual Basic compiler: Mono has none.
			string sdk = Process.Start(new ProcessStartInfo("dotnet", "--list-sdks") { UseShellExecute = false, RedirectStandardOutput = true })
				.StandardOutput.ReadToEnd().Trim().Split('\n').Last();
			// The last line of "dotnet --list-sdks" has the form "V [D]"; the path is built as
			// D/V/Roslyn/bincore/vbc.dll, with the text between the brackets as the folder and the
			// first word as the version.
			string vbc = Path.Combine(sdk.Substring(sdk.IndexOf('[') + 1).TrimEnd(']'), sdk.Split(' ')[0], "Roslyn", "bincore", "vbc.dll");
			// The core library's folder is the SDK path, and Sample.vb is the file the builder
			// named after the model since no -output was given.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" -nologo -target:library -out:Model.dll -sdkpath:\"{1}\" -r:\"{2}\" Sample.vb",
				vbc, Path.GetDirectoryName(typeof(object).Assembly.Location), typeof(Valsato.TeamSystem.WorkItem).Assembly.Location))
			{ WorkingDirectory = _folder, UseShellExecute = false };
			using (Process compiler = Process.Start(start))
			{
				compiler.WaitForExit();
				Assert.Equal(0, compiler.ExitCode);
			}
		}

		[Fact]
		public void NamesTheOutputAfterTheModelOrTheOutputOption()
		{
			// Without -output the file takes the model's name; -designer adds ".Designer" before
			// the extension; an output name with no extension gets the one matching the code
			// language.
			Build("-model Sample.wimd");
			Build("-model Sample.wimd -code vb -designer");
			Build("-model Sample.wimd -output Named");
			// A separate value may start with a slash or hold a colon.
			Build("-model " + InFolder("Sample.wimd") + " -output Named:2");
			Assert.True(File.Exists(InFolder("Sample.cs")));
			Assert.True(File.Exists(InFolder("Sample.Designer.vb")));
			Assert.True(File.Exists(InFolder("Named.cs")));
			Assert.True(File.Exists(InFolder("Named:2.cs")));
		}

		[Fact]
		public void StopsWithAnErrorOnABadCommandLineOrModel()
		{
			File.WriteAllText(InFolder("Broken.wimd"), "not a model");
			Tuple<int, string>[] results =
			{
				Build("-model Sample.wimd -code cpp"),
				Build("-code cs"),
				Build("-model Sample.wimd -output Model.txt"),
				Build("-model Broken.wimd"),
				Build("-model Missing.wimd")
			};
			// Every failing command line ends with exit code 255, and each printed message is
			// compared after trimming.
			Assert.All(results, result => Assert.Equal(255, result.Item1));
			// The messages follow the calls in order: an unknown provider, no -model option, an
			// extension that does not match C#, a file that is not a model, and a file that does
			// not exist.
			Assert.Equal(new[] { "Invalid provider: 'cpp'", "Model file is missing", "Invalid output extension '.txt'. It should be '.cs'",
				"Cannont load the model file", "Cannont open the model file" }, results.Select(result => result.Item2.Trim()).ToArray());
		}
	}
}
