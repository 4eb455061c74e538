/*
 * Wraps a named model transaction for a using block. Construction starts it, and Commit ends it
 * and clears the model reference. Dispose rolls back only when Commit was never reached, for
 * example after an exception.
 */
using System;
using Northwoods.GoXam.Model;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal class ModelTransaction : IDisposable
    {
        private IDiagramModel mModel;
        private string mName;

        public ModelTransaction(IDiagramModel model, string name)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (name == null) throw new ArgumentNullException("name");

            mModel = model;
            mName = name;

            mModel.StartTransaction(mName);
        }

        public void Commit()
        {
            mModel.CommitTransaction(mName);
            mModel = null;
        }

        public void Dispose()
        {
            if (mModel != null)
                mModel.RollbackTransaction();
        }
    }
}
