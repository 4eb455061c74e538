/*
 * The common face of the change monitors (project, controller, snapshots, online reviews,
 * invitees): a flag that turns true when the watched data changes, an event raised when the flag
 * flips, and a way to clear it, for example after a save.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Tracks whether something has changed since the last reset.
	/// </summary>
	public interface ISimpleChangeMonitor : IDisposable
	{
		/// <summary>
		/// Gets a value indicating whether a change happened since the last reset.
		/// </summary>
		bool IsChanged { get; }

		/// <summary>
		/// Clears <see cref="IsChanged"/>.
		/// </summary>
		void ResetIsChanged();

		/// <summary>
		/// Raised when <see cref="IsChanged"/> changes.
		/// </summary>
		event EventHandler IsChangedChanged;
	}
}
