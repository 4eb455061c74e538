/*
 * Remembers a project only weakly, and matches a given project only while that one is still alive
 * and compares equal with ==.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
  internal class ProjectLinkedState
  {
    #region Public methods
    public ProjectLinkedState( Project project )
    {
      mProjectReference = new WeakReference( project );
    }

    
    public bool MatchesProject( Project project )
    {
      Project proj = mProjectReference.Target as Project;
      return ( proj != null ) && ( proj == project );
    }
    #endregion

    #region Private data members
    private WeakReference mProjectReference;
    #endregion
  }
}
