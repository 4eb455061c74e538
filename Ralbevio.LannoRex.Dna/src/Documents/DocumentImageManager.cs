/*
 * Keeps each project image's list of the documents that refer to it, and queues removal of images
 * that no document refers to any more. The constructor subscribes to the project's recordable
 * changes and to its image collection, and Reset seeds references from every section and from each
 * recordable capture in the snapshots. A recordable change is not handled inside the event. It is
 * queued on the project's action controller as a ProcessChangeAction, which rebuilds the changed
 * document's references and then queues a RemoveImageAction for each image left without any. A
 * reference to an image id not yet in the collection waits in a pending list until that image
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Documents
{
    internal class DocumentImageManager
    {
        private Project mProject;
        /// <summary>
        /// Pairs of image id and referencing document id whose image was missing from the project's
        /// collection when the reference was read; mProject_Images_CollectionChanged resolves them
        /// as images are added.
        /// </summary>
        private List<KeyValuePair<long, IdPair>> mPendingReferences;

        public DocumentImageManager(Project project)
        {
            this.mProject = project;
            // Both are ordinary event subscriptions, so the project keeps this manager reachable
            // for as long as the project's events hold it.
            this.mProject.RecordableChange += this.mProject_RecordableChange;
            this.mProject.Images.CollectionChanged += this.mProject_Images_CollectionChanged;
            this.mPendingReferences = new List<KeyValuePair<long, IdPair>>();
        }

        /// <summary>
        /// Sections are always counted, but a snapshot capture is counted only when it is
        /// recordable and exposes document data; references are added on top of whatever the images
        /// already hold.
        /// </summary>
        public void Reset()
        {
            foreach (IDocumentProvider document in this.mProject.Sections)
            {
                this.addReferences(document.DocumentData, document.DocumentId);
            }

            foreach (var snapshot in this.mProject.Snapshots)
            {
                foreach (var capture in snapshot.Captures.Values)
                {
                    if (capture.IsRecordable)
                    {
                        IDocumentProvider provider = capture as IDocumentProvider;
                        if (provider != null)
                            this.addReferences(provider.DocumentData, provider.DocumentId);
                    }
                }
            }
        }

        private void mProject_Images_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only actions that can bring a new image into the collection are checked, because
            // Remove and Move cannot resolve a pending id.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Walks backwards so that RemoveAt does not shift entries not yet visited: with
                // pending ids [7, 9] and image 9 arriving, index 1 is resolved and removed while
                // index 0 stays in place.
                for (int pendingIndex = this.mPendingReferences.Count - 1; pendingIndex >= 0; pendingIndex--)
                {
                    DocumentImage image;
                    if (this.mProject.Images.TryGetById(this.mPendingReferences[pendingIndex].Key, out image))
                    {
                        image.AddReferencer(this.mPendingReferences[pendingIndex].Value);
                        this.mPendingReferences.RemoveAt(pendingIndex);
                    }
                }
            }
        }

        private void mProject_RecordableChange(object sender, RecordableChangeEventArgs e)
        {
            // The event arguments are captured and processed later, when the controller runs the
            // queued action, not inside the change notification.
            ActionController.GetProjectController(this.mProject).QueueExecuteDirect(new ProcessChangeAction(this, e));
        }

        private void processRecordableChange(RecordableChangeEventArgs e)
        {
            // Objects without document data are ignored, and so are actions other than Added,
            // Changed and Removed.
            IDocumentProvider provider = e.ChangedObject as IDocumentProvider;
            if (provider != null)
            {
                if (e.Action == RecordableChangeAction.Added)
                    this.addReferences(provider.DocumentData, provider.DocumentId);
                else if (e.Action == RecordableChangeAction.Changed)
                {
                    // A change is handled as a full rebuild: every image first drops this
                    // document, and then the current image ids are read back. An image the
                    // document no longer uses is left without this referencer and may then be
                    // cleaned up.
                    this.removeReferences(provider.DocumentId);
                    this.addReferences(provider.DocumentData, provider.DocumentId);
                    this.cleanupImages();
                }
                else if (e.Action == RecordableChangeAction.Removed)
                {
                    this.removeReferences(provider.DocumentId);
                    this.cleanupImages();
                }
            }
        }

        private void addReferences(DocumentData documentData, IdPair referencerId)
        {
            DocumentImage image;
            foreach (long imageId in documentData.GetImageIds())
            {
                if (this.mProject.Images.TryGetById(imageId, out image))
                    image.AddReferencer(referencerId);
                else
                    this.mPendingReferences.Add(new KeyValuePair<long, IdPair>(imageId, referencerId));
            }
        }

        private void removeReferences(IdPair referencerId)
        {
            // Every image is visited because the manager keeps no index from a document to its
            // images.
            foreach (DocumentImage image in this.mProject.Images)
            {
                image.RemoveReferencer(referencerId);
            }
            this.mPendingReferences.RemoveAll(pending => pending.Value.Equals(referencerId));
        }

        private void cleanupImages()
        {
            // Removal is only queued, so the collection does not shrink during this loop; each
            // queued action looks its image up by id again when it runs.
            for (int imageIndex = this.mProject.Images.Count - 1; imageIndex >= 0; imageIndex--)
            {
                if (!this.mProject.Images[imageIndex].HasReferences)
                    ActionController.GetProjectController(this.mProject).QueueExecuteDirect(new RemoveImageAction(this.mProject.Images[imageIndex].Id));
            }
        }

        /// <summary>
        /// System action that removes one image by id. It never reports itself as executed, has no
        /// description, and its Undo does nothing.
        /// </summary>
        private class RemoveImageAction : ISystemAction
        {
            private long mId;

            public RemoveImageAction(long id)
            {
                this.mId = id;
            }

            public bool HasExecuted
            {
                get { return false; }
            }

            public string Description
            {
                get { return String.Empty; }
            }

            public void Execute(ActionContext context)
            {
                if (context == null)
                    throw new ArgumentNullException("context");

                DocumentImage image;
                if (context.Project.Images.TryGetById(this.mId, out image))
                    context.Project.RemoveDocumentImage(image);
            }

            public void Undo(ActionContext context)
            {
            }

            public IEnumerable<ActionEffect> GetEffects(ActionContext context)
            {
                // The image is looked up by id when the effects are requested, and its IdPair
                // becomes the key of the Remove effect.
                DocumentImage image;
                if (context.Project.Images.TryGetById(this.mId, out image))
                    yield return new ActionEffect(ActionEffectType.Remove, image.IdPair);
            }
        }

        /// <summary>
        /// Carries one set of change arguments into the action queue and passes them to the
        /// manager's processRecordableChange when executed; it reports no effects.
        /// </summary>
        private class ProcessChangeAction : ISystemAction
        {
            private DocumentImageManager mManager;
            private RecordableChangeEventArgs mArgs;

            public ProcessChangeAction(DocumentImageManager manager, RecordableChangeEventArgs args)
            {
                this.mManager = manager;
                this.mArgs = args;
            }

            public bool HasExecuted
            {
                get { return false; }
            }

            public string Description
            {
                get { return String.Empty; }
            }

            public void Execute(ActionContext context)
            {
                if (context == null)
                    throw new ArgumentNullException("context");

                this.mManager.processRecordableChange(this.mArgs);
            }

            public void Undo(ActionContext context)
            {
            }

            public IEnumerable<ActionEffect> GetEffects(ActionContext context)
            {
                yield break;
            }
        }
    }
}
