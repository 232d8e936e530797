/*
 * Turns a saved .wimd model file into C# or Visual Basic source from the command line. Main reads
 * the arguments and picks a CodeDom provider and a default extension from -code. It then derives
 * the output path, or checks the given one against that extension. It loads the model with
 * ModelDefinition.LoadFromStream and passes the model, the provider and a writer on the output
 * file to Engine.GenerateModel. Every failure goes through ShowErrorAndQuit, which prints in red
 * and ends the process with exit code -1, so code after a failed check never runs.
 */
using System;

using Valsato.Model.Builder;
using Valsato.Model.Generator;
using System.CodeDom.Compiler;
using System.IO;

namespace Valsato.Model.Builder {
    class Program {
        /// <summary>
        /// Argument names are looked up without their leading dash, as "-h" is read through
        /// prms["h"].
        /// </summary>
        private const string MODEL_FILE_PARAM_NAME = "model";
        private const string CODE_PARAM_NAME = "code";
        private const string OUTPUT_PARAM_NAME = "output";
        /// <summary>
        /// Only the presence of this flag is tested, never its value.
        /// </summary>
        private const string DESIGNER_NAMEMODE = "designer";

        private const string CS_CODE_MODEL = "cs";
        private const string CPP_CODE_MODEL = "cpp";
        private const string VB_CODE_MODEL = "vb";

        const string HelpText = "Command line arguments:\r\n"
                + "To show this help: -h\r\n"
                + "To build a C# file: -model modelfile.wimd -code cs -output file.cs\r\n"
                + "To build a VB.Net file: -model modelfile.wimd -code vb -output file.vb\r\n"
                + "To build a file from the model file: mymodelName.wind -> mymodelname.(cs|vb), just remove the '-output ...' part\r\n"
                + "To build a mymodelname.Designer.(cs|vb): add '-designer' to the command line\r\n";

        static void Main(string[] args) {
            string CodeModel = CS_CODE_MODEL;

            Arguments prms = new Arguments(args);

            // "-h" is stored as "true", so any value for it shows the help.
            if(prms["h"] != null) {
                Console.WriteLine(HelpText);
                return;
            }

            // CodeModel stays "cs" unless "-code" is given.
            prms.TryGetParam(CODE_PARAM_NAME, ref CodeModel);

            // Set together with cdp in the switch below; it fixes both the derived output name and
            // the only extension accepted for -output.
            string defaultExt = null;
            CodeDomProvider cdp;

            switch(CodeModel) {
                case CS_CODE_MODEL:
                    cdp = new Microsoft.CSharp.CSharpCodeProvider();
                    defaultExt = ".cs";
                    break;

                // "-model Shop.wimd -code vb" with no -output writes Shop.vb next to the model
                // file.
                case VB_CODE_MODEL:
                    cdp = new Microsoft.VisualBasic.VBCodeProvider();
                    defaultExt = ".vb";
                    break;

                default:
                    cdp = null;
                    break;
            }

            // Only "cs" and "vb" pass; any other value ends the run.
            if(cdp == null) {
                ShowErrorAndQuit(string.Format("Invalid provider: '{0}'", CodeModel));
                return;
            }


            // The checks below treat a missing value and an empty one alike.
            string ModelBuildFile = prms[MODEL_FILE_PARAM_NAME];
            string outputFile = prms[OUTPUT_PARAM_NAME];

            if(string.IsNullOrEmpty(ModelBuildFile)) {
                ShowErrorAndQuit("Model file is missing");
                return;
            }

            if(string.IsNullOrEmpty(outputFile)) {
                if(prms[DESIGNER_NAMEMODE] != null) {
                    // "dir\Shop.wimd" gives "dir\Shop.Designer.cs".
                    outputFile = Path.Combine(Path.GetDirectoryName(ModelBuildFile),
                        string.Format("{0}.Designer{1}",
                            Path.GetFileNameWithoutExtension(ModelBuildFile), defaultExt));
                } else {
                    // "Shop.wimd" gives "Shop.cs".
                    outputFile = Path.ChangeExtension(ModelBuildFile, defaultExt);
                }
            } else {
                // Path.GetExtension keeps the dot, as defaultExt does, so "gen.cs" gives ".cs" and
                // passes.
                string ext = Path.GetExtension(outputFile);
                // "out" becomes "out.cs". The check below is case-sensitive, so ".CS" also ends
                // the run.
                if(string.IsNullOrEmpty(ext)) {
                    outputFile = Path.ChangeExtension(outputFile, defaultExt);
                } else {

                    if(ext != defaultExt) {
                        ShowErrorAndQuit(string.Format(
                            "Invalid output extension '{0}'. It should be '{1}'", ext, defaultExt));
                    }
                }
            }

            ModelDefinition modelDef = null;

            // IOException covers a missing or locked model file; any other exception, such as
            // malformed XAML, falls to the second handler.
            try {
                // The stream is closed before generation starts, so the model file is not held
                // open while the output is written.
                using(Stream s = File.OpenRead(ModelBuildFile)) {
                    modelDef = ModelDefinition.LoadFromStream(s);
                }
            } catch(IOException) {
                ShowErrorAndQuit("Cannont open the model file");
                return;
            } catch {
                ShowErrorAndQuit("Cannont load the model file");
                return;
            }

            // LoadFromStream returns null when the XAML root is not a ModelDefinition.
            if(modelDef == null)
                ShowErrorAndQuit("The model definition is invalid");

            Engine eng = new Engine();

            // An existing output file is overwritten.
            using(StreamWriter fileWriter = new StreamWriter(outputFile)) {
                eng.GenerateModel(modelDef, cdp, fileWriter);
                // All generated text is written out before the using block ends and the exit code
                // is set.
                fileWriter.Flush();
                fileWriter.Close();
            }

            // Failures never get here because Environment.Exit ends the process with -1.
            Environment.ExitCode = 0;
        }

        /// <summary>
        /// Writes the message and ends the process at once with the given code; the callers in Main
        /// rely on it not returning.
        /// </summary>
        static void ShowErrorAndQuit(string msg, int exitCode) {
            ShowError(msg);
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// -1 is the exit code for every failure reported by Main.
        /// </summary>
        static void ShowErrorAndQuit(string msg) {
            ShowErrorAndQuit(msg, -1);
        }

        static void ShowError(string msg) {
            // Saves the current colour so it is restored after the red message.
            ConsoleColor clr = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(msg);
            Console.ForegroundColor = clr;
        }
    }
}
