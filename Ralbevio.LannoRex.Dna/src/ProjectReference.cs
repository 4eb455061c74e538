/*
 * Generic base for a link from one project object to another item, exposed through the non-generic
 * IProjectReference. Unlink and Relink check their arguments and hand off to subclass hooks.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
  internal abstract class ProjectReference<TOwner, TTarget> : IProjectReference
    where TTarget : IProjectItem
  {
    private TOwner mOwner;

    public abstract TTarget GetTarget(Project project);
    protected abstract void UnlinkCore(Project project, TTarget target);
    protected abstract void RelinkCore(Project project);

    protected ProjectReference(TOwner owner)
    {
      mOwner = owner;
    }

    protected TOwner Owner { get { return mOwner; } }

    /// <summary>
    /// Returns the typed target through the object-based interface.
    /// </summary>
    object IProjectReference.GetTarget(Project project)
    {
      return GetTarget(project);
    }

    public void Unlink(Project project, object target)
    {
      if (project == null) throw new ArgumentNullException("project");
      if (target == null) throw new ArgumentNullException("target");
      // The untyped target is cast to TTarget, which throws InvalidCastException for another type.
      UnlinkCore(project, (TTarget)target);
    }

    public void Relink(Project project)
    {
      if (project == null) throw new ArgumentNullException("project");
      RelinkCore(project);
    }
  }
}
