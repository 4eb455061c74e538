/*
 * Stand-in for the licensing library's EvaluationMonitor, which keeps the date the product was
 * first used so the caller can count down its evaluation period. The first use is recorded on the
 * first run in a file under the user's local application data folder, named after the evaluation
 * id, together with the date of the last run (updated on every run) and a keyed hash of both. The
 * record is Invalid when it can't be read or written, when the hash doesn't match (edited by
 * hand), or when the clock is behind the recorded first use or last run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Tracks the first use of an evaluation, identified by its evaluation id.
	/// </summary>
	public class EvaluationMonitor
	{
		readonly string mEvaluationId;
		DateTime mFirstUseDate;
		bool mInvalid;

		/// <summary>
		/// Reads the record of evaluationId, creating it with the current time if there is none.
		/// </summary>
		public EvaluationMonitor(string evaluationId)
		{
			if (evaluationId == null)
			{
				throw new ArgumentNullException("evaluationId");
			}
			mEvaluationId = evaluationId;
			load();
		}

		/// <summary>
		/// Gets the date (UTC) of the first use of the product.
		/// </summary>
		public DateTime FirstUseDate
		{
			get { return mFirstUseDate; }
		}

		/// <summary>
		/// Gets whether the evaluation record is missing, damaged or tampered with, in which case
		/// no evaluation time remains.
		/// </summary>
		public bool Invalid
		{
			get { return mInvalid; }
		}

		/// <summary>
		/// Gets the file holding the record: EvaluationData\{evaluation id}.eval in the user's
		/// local application data folder.
		/// </summary>
		public string RecordPath
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvaluationData");
				return Path.Combine(folder, mEvaluationId + ".eval");
			}
		}

		void load()
		{
			string path = RecordPath;
			try
			{
				DateTime now = DateTime.UtcNow;
				if (!File.Exists(path))
				{
					// First use: record now.
					mFirstUseDate = now;
				}
				else
				{
					string[] lines = File.ReadAllLines(path);
					long first, lastRun;
					if (lines.Length != 3 || lines[2] != hash(lines[0] + "|" + lines[1])
						|| !parseTicks(lines[0], out first) || !parseTicks(lines[1], out lastRun))
					{
						mInvalid = true;
						return;
					}
					mFirstUseDate = new DateTime(first, DateTimeKind.Utc);
					// A clock set back to before the first use or the last run would stretch the
					// evaluation.
					if (mFirstUseDate > now || lastRun > now.Ticks)
					{
						mInvalid = true;
						return;
					}
				}
				// Every valid run records itself as the last run.
				string firstTicks = mFirstUseDate.Ticks.ToString(CultureInfo.InvariantCulture);
				string lastRunTicks = now.Ticks.ToString(CultureInfo.InvariantCulture);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllLines(path, new string[] { firstTicks, lastRunTicks, hash(firstTicks + "|" + lastRunTicks) });
			}
			catch (IOException)
			{
				mInvalid = true;
			}
			catch (UnauthorizedAccessException)
			{
				mInvalid = true;
			}
		}

		static bool parseTicks(string text, out long ticks)
		{
			return long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out ticks) && ticks <= DateTime.MaxValue.Ticks;
		}

		string hash(string dates)
		{
			using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(mEvaluationId)))
			{
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(dates + "|" + Environment.MachineName)));
			}
		}
	}
}
