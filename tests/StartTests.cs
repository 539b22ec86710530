/*
 * Checks the start-up licence gate: Ui.Start shows the main window and pumps messages, so the
 * licence check has already opened the About box over the disabled window. Controls are read by
 * field name through Ui.Get.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace PopulateMSI.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsTheAboutBoxOverTheDisabledMainWindowAndClosingItEndsTheProgram()
		{
			PopulateMSIForm form = Ui.Start();
			About about = Ui.Get<About>(form, "about");

			Assert.Equal("Directory Page", Ui.Get<Label>(form, "Header1").Text);
			Assert.Equal("Step 1 of 8", Ui.Get<Label>(form, "StepStatus").Text);
			Assert.False(form.Enabled);
			Assert.True(about.Visible);
			Assert.Equal("PopulateMSI", Ui.Get<Label>(about, "ProdName").Text);
			Assert.Matches(@"^version \d+\.\d+\.\d+\.\d+$", Ui.Get<Label>(about, "ProdVersion").Text);
			Assert.Equal("Copyright 2005 RensaLor", Ui.Get<Label>(about, "CopyrightNotice").Text);
			Assert.Equal("http://www.RensaLor.com", Ui.Get<LinkLabel>(about, "CoURL").Text);
			Assert.Equal("*** 0 DAY(S) REMAINING FOR EVALUATION ***", Ui.Get<Label>(about, "LicenseKey").Text);
			Assert.Equal("&Close", Ui.Get<Button>(about, "Run").Text);
			Assert.False(Ui.Get<Button>(about, "CloseBtn").Visible);

			// Run is the button captioned Close; WaitFor pumps messages until the main window
			// hides, failing after ten seconds.
			Ui.Get<Button>(about, "Run").PerformClick();
			Ui.WaitFor(() => !form.Visible, 10);
		}

		[Fact]
		public void AWrongKeyIsRefusedAndStored()
		{
			PopulateMSIForm form = Ui.Start();
			About about = Ui.Get<About>(form, "about");

			// The first dialog gets WRONGKEY typed and OK pressed; the second, whose text is
			// seen[1], is dismissed with OK.
			List<string> seen = Ui.Answer(() => Ui.Get<Button>(about, "EnterLicense").PerformClick(), Ui.Type("WRONGKEY", "OK"), Ui.Press("OK"));

			Assert.Equal("Invalid License Key Entered", seen[1]);
			Assert.Equal("WRONGKEY", new BusinessFacade().GetUserConfigItem("LicenseKey"));
			Assert.False(form.Enabled);
			Assert.True(about.Visible);
			// Clears projectStarted and closes the About box, ending the window with nothing to
			// save.
			Ui.Close(form);
		}
	}
}
