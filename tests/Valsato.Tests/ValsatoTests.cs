using System.IO;
using System.Linq;
using System.Windows.Forms;
using Valsato.Lib;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The jobs of the Valsato program, as a user does them, on its stand-in server.
	/// </summary>
	[Collection("Valsato program")]
	public class ValsatoTests
	{
		readonly ValsatoProgram _program;

		public ValsatoTests(ValsatoProgram program)
		{
			_program = program;
		}

		[Fact]
		public void StartsWithAMenuPerProjectAndSavesThemInTheConfiguration()
		{
			Assert.Equal("Alpha", _program.ProjectMenu("Alpha").Text);
			Assert.Equal("Beta", _program.ProjectMenu("Beta").Text);
			string configuration = File.ReadAllText(_program.ConfigurationFile);
			Assert.Contains("<TFSUri>" + _program.StandIn.Url + "</TFSUri>", configuration);
			Assert.True(_program.Run(() => Program.MainForm.Controls.OfType<ListBox>().Single().Items.Count) > 0);
		}
	}
}
