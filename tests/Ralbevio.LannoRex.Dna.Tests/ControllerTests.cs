/*
 * The rules of the undo journal that every edit rests on: failed actions leave no trace, new
 * actions drop the redo tail, edits of one value merge, the journal trims to its limit, held
 * transactions group edits or roll them back, and a running action can't start another.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Actions;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	/// <summary>
	/// Each test builds a fresh Project and reaches its ActionController through the helpers in
	/// Dna, so every edit below is journaled the same way a command of the program would be.
	/// </summary>
	public class ControllerTests
	{
		[Fact]
		public void FailedTransactionRollsBackAndIsNotRecorded()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			ActionController controller = project.Controller();
			int count = controller.ActionJournal.Count;

			// The first step changes the priority and the second names an id offset from the only
			// requirement, so the transaction fails after part of it has already run.
			var transaction = new TransactionAction("Import");
			transaction.AddAction(RequirementPropertyActions.Priority(requirement, RequirementRank.Low));
			transaction.AddAction(new RemoveRequirementAction { Id = requirement.Id + 100 });

			Assert.Throws<KeyNotFoundException>(() => controller.Execute(transaction));
			// High is the priority before the transaction, so seeing it again means the step that
			// did run was undone when the later one threw.
			Assert.Equal(RequirementRank.High, requirement.Priority);
			Assert.Equal(count, controller.ActionJournal.Count);
			Assert.False(controller.CanRedo);
		}

		[Fact]
		public void NewActionDropsTheRedoTailAndTheEndsRefuse()
		{
			var project = new Project();
			ActionController controller = project.Controller();
			// A fresh project's journal has nothing to undo, so Undo throws rather than doing
			// nothing.
			Assert.Throws<InvalidOperationException>(() => controller.Undo());

			Requirement requirement = project.AddRequirement("Login");
			// AddRequirement journals an add and then a rename, so this Undo reverts only the
			// rename and leaves it as a redo entry.
			controller.Undo();
			project.Run(RequirementPropertyActions.Priority(requirement, RequirementRank.Low));

			Assert.False(controller.CanRedo);
			// The two entries are the add and the priority change; the undone rename was dropped
			// when the new action ran, which is why Redo below throws and the name stays null.
			Assert.Equal(2, controller.ActionJournal.Count);
			Assert.Throws<InvalidOperationException>(() => controller.Redo());
			Assert.Null(requirement.Name);
		}

		[Fact]
		public void EditsOfOneValueMergeIntoOneStep()
		{
			var project = new Project();
			Requirement first = project.AddRequirement("A");
			Requirement second = project.AddRequirement("X");
			ActionController controller = project.Controller();
			int count = controller.ActionJournal.Count;

			project.Run(RequirementPropertyActions.Name(first, "B"));
			project.Run(RequirementPropertyActions.Name(first, "C"));
			project.Run(RequirementPropertyActions.Name(second, "Y"));
			// The two renames of the first requirement merge into one entry, and the rename of the
			// second adds another, so two entries are added for three runs.
			Assert.Equal(count + 2, controller.ActionJournal.Count);

			controller.Undo();
			Assert.Equal("X", second.Name);
			Assert.Equal("C", first.Name);
			controller.Undo();
			// The merged entry goes from C straight back to A in one undo, never stopping at B.
			Assert.Equal("A", first.Name);
			controller.Redo();
			Assert.Equal("C", first.Name);
		}

		[Fact]
		public void JournalTrimsRedoEntriesFirstThenTheOldest()
		{
			var project = new Project();
			project.Run(new AddRequirementAction(project));
			Requirement requirement = project.Requirements[0];
			project.Run(RequirementPropertyActions.Priority(requirement, RequirementRank.Low));
			project.Run(RequirementPropertyActions.Effort(requirement, RequirementRank.High));
			project.Run(RequirementPropertyActions.Risk(requirement, RequirementRank.High));
			ActionController controller = project.Controller();
			// The journal now holds add, priority, effort and risk, and the risk entry is on the
			// redo side.
			controller.Undo();

			// Trimming to 3 drops the redo entry (risk) before any executed one.
			controller.MaxActionJournalSize = 3;
			Assert.Equal(3, controller.ActionJournal.Count);
			Assert.False(controller.CanRedo);

			// Trimming to 2 then drops the oldest entry, the add, leaving priority and effort,
			// with effort current at index 1.
			controller.MaxActionJournalSize = 2;
			Assert.Equal(1, controller.CurrentActionIndex);
			controller.Undo();
			controller.Undo();
			Assert.False(controller.CanUndo);
			Assert.Equal(RequirementRank.High, requirement.Priority);
			// The requirement stays after both undos because its add entry was trimmed and can no
			// longer be undone.
			Assert.Single(project.Requirements);
		}

		[Fact]
		public void HeldTransactionGroupsEditsOrRollsThemBack()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			ActionController controller = project.Controller();

			var kept = new MergableTransactionAction("Drop");
			controller.ExecuteHold(kept);
			project.Run(RequirementPropertyActions.Priority(requirement, RequirementRank.Low));
			project.Run(RequirementPropertyActions.Effort(requirement, RequirementRank.Low));
			controller.FinishHold();
			// One undo reverts both edits made while the hold was open, restoring the default
			// priority High and effort Undefined.
			controller.Undo();
			Assert.Equal(RequirementRank.High, requirement.Priority);
			Assert.Equal(RequirementRank.Undefined, requirement.Effort);

			var dropped = new MergableTransactionAction("Drop");
			controller.ExecuteHold(dropped);
			project.Run(RequirementPropertyActions.Risk(requirement, RequirementRank.High));
			// Rolling back the unfinished hold undoes the risk edit and leaves kept on the redo
			// side, so the Redo below replays kept's two edits.
			controller.UndoTo(dropped);
			Assert.Equal(RequirementRank.Undefined, requirement.Risk);

			controller.Redo();
			Assert.Equal(RequirementRank.Low, requirement.Priority);
			Assert.Equal(RequirementRank.Low, requirement.Effort);
			// After that Redo, kept is on the undo side, so RedoTo refuses it with an
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => controller.RedoTo(kept));
		}

		[Fact]
		public void HeldTransactionRelinksMergedReferencesInOrder()
		{
			var project = new Project();
			Section section = project.AddSection("Scope");
			Requirement[] requirements = { project.AddRequirement("A"), project.AddRequirement("B"), project.AddRequirement("C") };
			foreach (Requirement requirement in requirements)
				project.Run(new DefineRequirementInSectionAction { SectionId = section.Id, RequirementId = requirement.Id });
			ActionController controller = project.Controller();

			controller.ExecuteHold(new MergableTransactionAction("Remove"));
			project.Run(new RemoveRequirementAction { Id = requirements[0].Id });
			var pair = new TransactionAction("Remove");
			pair.AddAction(new RemoveRequirementAction { Id = requirements[1].Id });
			pair.AddAction(new RemoveRequirementAction { Id = requirements[2].Id });
			project.Run(pair);
			controller.FinishHold();
			// A single undo of the hold, which merged a plain removal and a nested transaction,
			// must relink A, B and C to the section in their original order.
			controller.Undo();

			Assert.Equal(requirements, section.DefinedRequirements);
		}

		[Fact]
		public void HeldAddAndRenameRedoWhileASnapshotIsKept()
		{
			var project = new Project();
			project.CreateSnapshot("v1", null);
			ActionController controller = project.Controller();
			controller.ExecuteHold(new MergableTransactionAction("Add"));
			project.AddRequirement("Login");
			// Inside the hold AddRequirement runs both its add and its rename, and the snapshot
			// taken earlier is still kept while the hold is undone and redone.
			controller.FinishHold();

			controller.Undo();
			controller.Redo();
			Assert.Equal("Login", Assert.Single(project.Requirements).Name);
		}

		[Fact]
		public void RunningActionCannotStartAnother()
		{
			var project = new Project();
			ActionController controller = project.Controller();
			var inner = new AddRequirementAction(project);

			// The callback tries a nested Execute while the outer action runs; that call throws,
			// and since neither action is journaled, nothing can be undone and no requirement
			// exists.
			Assert.Throws<InvalidOperationException>(() => controller.Execute(new CallbackAction(() => controller.Execute(inner))));
			Assert.Empty(project.Requirements);
			Assert.False(controller.CanUndo);
		}

		/// <summary>
		/// An action that runs a callback, standing for an action that calls back into the
		/// controller while it runs.
		/// </summary>
		class CallbackAction : ISystemAction
		{
			readonly Action mCallback;

			public CallbackAction(Action callback)
			{
				mCallback = callback;
			}

			public bool HasExecuted { get; private set; }
			public string Description { get { return "Callback"; } }
			public IEnumerable<ActionEffect> GetEffects(ActionContext context) { yield break; }
			/// <summary>
			/// HasExecuted is set only after the callback returns, so when the callback throws, the
			/// action stays unexecuted.
			/// </summary>
			public void Execute(ActionContext context) { mCallback(); HasExecuted = true; }
			public void Undo(ActionContext context) { }
		}
	}
}
