/*
 * The licence as the program checks it: the evaluation counts 30 days from the first use and then
 * stops the program, licence keys are refused, network activation is refused by the stand-in
 * activation service on loopback, and a forged manual activation does not verify. Each test gets
 * its own user data folder (Mono reads it from XDG_DATA_HOME), so the real user's evaluation
 * record and activation file are never touched.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ActivationService;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class LicenceTests : IDisposable
	{
		const string EvaluationId = "{2242DA40-E631-4a66-82AE-3F1269BCB84F}";
		readonly string mDataFolder = Path.Combine(Path.GetTempPath(), "dna-tests-" + Guid.NewGuid().ToString("N"));
		readonly string mOldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

		public LicenceTests()
		{
			Directory.CreateDirectory(mDataFolder);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", mDataFolder);
			Assert.StartsWith(mDataFolder, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			ForgetEvaluation();
			LicenseUtility.ResetLicense();
			ProductActivator.Clear();
		}

		public void Dispose()
		{
			ForgetEvaluation();
			ProductActivator.Clear();
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", mOldDataHome);
			Directory.Delete(mDataFolder, true);
		}

		/// <summary>
		/// Drops the evaluation record that LicenseUtility keeps for the life of the process, so
		/// the next check reads the record file again, as a new start of the program would.
		/// </summary>
		static void ForgetEvaluation()
		{
			typeof(LicenseUtility).GetField("mEvaluationMonitor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		string RecordPath
		{
			get { return Path.Combine(mDataFolder, "EvaluationData", EvaluationId + ".eval"); }
		}

		string ActivationFolder
		{
			get { return Path.Combine(mDataFolder, @"Ralbevio\LannoRex Dna"); }
		}

		/// <summary>
		/// Writes a first-use record the way the evaluation monitor keeps it, as if the program
		/// had first run the given number of days ago and last run lastRunDaysAgo days ago (a
		/// negative number when the clock has since been set back before the last run).
		/// </summary>
		void FirstUsedDaysAgo(double days, double lastRunDaysAgo = 0)
		{
			string first = DateTime.UtcNow.AddDays(-days).Ticks.ToString(CultureInfo.InvariantCulture);
			string lastRun = DateTime.UtcNow.AddDays(-lastRunDaysAgo).Ticks.ToString(CultureInfo.InvariantCulture);
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(EvaluationId)))
			{
				string hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(first + "|" + lastRun + "|" + Environment.MachineName)));
				Directory.CreateDirectory(Path.GetDirectoryName(RecordPath));
				File.WriteAllLines(RecordPath, new[] { first, lastRun, hash });
			}
		}

		[Fact]
		public void EvaluationCountsThirtyDaysFromTheFirstUse()
		{
			Assert.Equal(30, LicenseUtility.RemainingEvaluationDays);
			Assert.True(File.Exists(RecordPath));
			Assert.True(LicenseUtility.CanOperate);

			FirstUsedDaysAgo(12.5);
			ForgetEvaluation();
			Assert.Equal(18, LicenseUtility.RemainingEvaluationDays);
		}

		[Fact]
		public void ExpiredOrTamperedEvaluationStopsTheProgram()
		{
			foreach (bool tampered in new[] { false, true })
			{
				FirstUsedDaysAgo(tampered ? 1 : 31);
				if (tampered)
					File.AppendAllText(RecordPath, "x");
				ForgetEvaluation();

				Assert.Equal(0, LicenseUtility.RemainingEvaluationDays);
				Assert.False(LicenseUtility.CanOperate);
			}
		}

		[Fact]
		public void ClockSetBackBeforeTheLastRunStopsTheProgram()
		{
			// First used 5 days ago, last run 2 days "later" than the clock now shows.
			FirstUsedDaysAgo(5, -2);
			ForgetEvaluation();

			Assert.Equal(0, LicenseUtility.RemainingEvaluationDays);
			Assert.False(LicenseUtility.CanOperate);
		}

		[Fact]
		public void LicenceKeyIsRefused()
		{
			Assert.Equal(LicenseType.None, LicenseUtility.TrySetLicenseKey("RLD-2K4Q-9XW7-AB12-CD34"));

			Assert.Equal(LicenseType.None, LicenseUtility.LicenseType);
			Assert.False(LicenseUtility.IsLicensed);
			Assert.Equal("", LicenseUtility.LicenseKey);
			Assert.Equal("", LicenseUtility.OrderNumber);
			Assert.False(File.Exists(Path.Combine(ActivationFolder, "activation.txt")));
		}

		[Fact]
		public void NetworkActivationIsRefusedByTheActivationService()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = new ActivationServer();
			server.Start(port);
			try
			{
				var activator = new ProductActivator { Url = server.Url, AutoDetectProxy = true };

				Assert.Equal(ActivationStatus.InvalidLicense, activator.NetworkActivate());
				Assert.Equal(1, server.RequestCount);
				Assert.False(ProductActivator.IsActivated);
				Assert.False(ProductActivator.AllowOperation);
				Assert.False(File.Exists(Path.Combine(ActivationFolder, "activation.txt")));
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void ForgedManualActivationDoesNotVerify()
		{
			string signature = Convert.ToBase64String(new byte[128]);

			foreach (string forged in new[] { signature, "not base64!" })
			{
				ProductActivator.Clear();
				Assert.False(ProductActivator.ManualActivate("2026-01-01", forged));
				Assert.Equal(DateTimeOffset.MinValue, ProductActivator.LicenseDate);
				Assert.Equal(0, ProductActivator.GraceDays);
			}
			Assert.False(LicenseUtility.IsLicensed);
		}
	}
}
