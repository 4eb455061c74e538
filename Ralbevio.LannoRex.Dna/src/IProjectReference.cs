/*
 * A link from one project object to another. The project's reference manager files every
 * registered reference under its target, so that removing the target unlinks the references to it
 * (ClearReferencesToTarget raising ReferenceUnlinked for each one) and undoing the removal relinks
 * them (RestoreReference).
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// A reference from a project object to a target item.
	/// </summary>
	public interface IProjectReference
	{
		/// <summary>
		/// Gets the current target of the reference in the specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>The target, or <c>null</c>.</returns>
		object GetTarget(Project project);

		/// <summary>
		/// Removes the link to the specified target, which is being removed from the project.
		/// </summary>
		void Unlink(Project project, object target);

		/// <summary>
		/// Restores the link removed by <see cref="Unlink"/>.
		/// </summary>
		void Relink(Project project);
	}

	/// <summary>
	/// Keeps track of the references within a project.
	/// </summary>
	internal interface IProjectReferenceManager
	{
		void RegisterReference(IProjectReference referenceToRegister);
		void UnregisterReference(IProjectReference referenceToUnregister);
		void ClearReferencesToTarget(object target);
		void RestoreReference(IProjectReference reference);
		event EventHandler<ReferenceEventArgs> ReferenceUnlinked;
	}
}
