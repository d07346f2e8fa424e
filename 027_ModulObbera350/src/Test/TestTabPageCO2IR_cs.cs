/*
 * NUnit tests for the CO2 IR calibration tab page. Once per fixture, the base class opens a JET
 * database in a temp file and loads the module's resources. Before each test, Init creates a fake
 * device whose ReturnConnect is DeviceError.none. The derived fixture then builds a fresh tab
 * page, attaches and connects that device, and checks which controls are visible and enabled at
 * each calibration step.
 */
using System;
using System.Resources;

using NUnit.Framework;

using ElnoRex.Obbera350;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;

namespace Obbera.Modul.Obbera350.TabPages.Test
{
	public class TestTabPageBase
	{
		protected TestFakeObbera350 targetDevice;
		protected Database targetDatabase;
		protected ResourceManager ResMan;
		
		[OneTimeSetUp]
		public void InitAll()
		{
			targetDatabase = new Database();
			// The GUID in "N" format gives 32 hex digits without hyphens, so each fixture run gets
			// its own database file name in the temp folder.
			targetDatabase.connectJET(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TestCO2IR-" + Guid.NewGuid().ToString("N")));
			ResMan = new ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", typeof(ConfigureObbera350).Assembly);
		}
		
		/// <summary>
		/// Init has no NUnit attribute, so NUnit never calls it; derived fixtures must call it
		/// themselves before using targetDevice.
		/// </summary>
		public void Init()
		{
			targetDevice = new TestFakeObbera350();
			targetDevice.ReturnConnect = DeviceError.none;
		}
		
		[OneTimeTearDown]
		public void KillKillKill()
		{
			// Runs once after all tests in the fixture and closes the database that InitAll
			// opened.
			targetDatabase.disconnect();
		}
	}

	[TestFixture]
	public class TestTabPageCO2IR : TestTabPageBase
	{
		private TabPageCalibrationCO2IR target;
		private TButtonX buttonStart;
		private TTextBox textSoll;
		
		[SetUp]
		public void InitThisOne()
		{
			// Init must come first because targetDevice is assigned to the tab page and connected
			// right after; the page's own Init runs before the device is attached.
			Init();
			target = new TabPageCalibrationCO2IR(ResMan, targetDatabase);
			target.Init();
			target.Device = targetDevice;
			targetDevice.Connect();
			target.Connected = true;
			Console.WriteLine(targetDevice.CO2IRRecalibration.Phase);
		}
		
		[Test]
		public void Init_ConnectedDevice_DisabledRadioGradient()
		{
			Assert.That(target.TabPage, Is.Not.Null, "TabPage not null");
			Assert.That(target.TabPage.Controls, Is.Not.Null, "Controls not null");
			Assert.That(target.TabPage.Controls["radioZero"], Is.Not.Null, "radioZero not null");
			Assert.That(target.TabPage.Controls["radioGradient"].Visible, Is.True, "radioGradient visible");
			Assert.That(target.TabPage.Controls["radioZero"].Visible, Is.True, "radioGradient visible");
			Assert.That(target.TabPage.Controls["radioZero"].Enabled, Is.True, "raduiGradient disabled");
			Assert.That(target.TabPage.Controls["radioGradient"].Enabled, Is.False, "raduiGradient disabled");
		}
		
		[Test]
		public void SettingGas_correctValue_EnabledContinueButton()
		{
			buttonStart = (TButtonX)target.TabPage.Controls["buttonStart"];
			
			Assert.That(buttonStart, Is.Not.Null, "buttonStart not null");
			Assert.That(buttonStart.Enabled, Is.True, "buttonStart enabled");
			Assert.That(buttonStart.Text, Contains.Substring("Start"), "buttonStart != Start");
			
			// The Ist/Soll boxes must be added before stepping to the setting-gas state, since
			// textSoll is looked up among the page controls afterwards.
			target.AddIstSollBoxes();
			target.ProceedToSettingGas();
			
			Assert.That(buttonStart.Enabled, Is.False, "buttonStart disabled");
			Assert.That(buttonStart.Text, Contains.Substring("Continue"), "buttonStart == weiter");
			
			textSoll = (TTextBox)target.TabPage.Controls["textSoll"];
			Assert.That(textSoll, Is.Not.Null, "textSoll != null");
			// Entering 49 as the target value turns the button, now labelled Continue, back on.
			textSoll.Text = "49";
			Assert.That(buttonStart.Enabled, Is.True, "buttonStart enabled");
			
		}
		
		[Test]
		public void SettingGas_incorrectValue_disabledContinueButton()
		{
			Console.WriteLine("calling SettingGas_correctValue_EnabledContinueButton");
			// Reuses the previous test to reach the setting-gas step and fill the buttonStart and
			// textSoll fields; 49 is accepted there, while 51 here leaves Continue disabled.
			SettingGas_correctValue_EnabledContinueButton();
			textSoll.Text = "51";
			Assert.That(buttonStart.Enabled, Is.False, "buttonStart disabled");	
		}
	}
}
