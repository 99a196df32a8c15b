using MELMEREN.IDE;
using MELMEREN.Windows.Forms.UICommandManagement;
using Xunit;

namespace MELMEREN.Tests
{
	// Menu and toolbar items take their state from actions whose flags follow predicates; the IDE's
	// command manager undoes and redoes the steps of its commands.
	public class UICommandTests
	{
		[Fact]
		public void AutomaticActionFollowsItsCombinedPredicate()
		{
			var documentOpen = new PrimitivePredicate(false);
			var selection = new PrimitivePredicate(true);
			int runs = 0, changes = 0;
			var action = new AutomaticStateAction(new AndPredicate(documentOpen, selection), () => runs++);
			action.StateChanged += delegate { changes++; };

			Assert.Equal(ActionState.IsVisible, action.State);
			documentOpen.Value = true;
			Assert.Equal(ActionState.IsAvailable | ActionState.IsVisible, action.State);
			Assert.Equal(1, changes);
			action.Execute();
			Assert.Equal(1, runs);

			action.Dispose();
			selection.Value = false;
			Assert.Equal(1, changes);
		}

		[Fact]
		public void ManagedPredicateListensOnlyWhileActive()
		{
			var operand = new PrimitivePredicate(false);
			var not = new NotPredicate(operand);
			int changes = 0;
			not.ValueChanged += delegate { changes++; };
			not.Activate();
			not.Activate();
			operand.Value = true;
			Assert.False(not.Value);
			not.Deactivate();
			operand.Value = false;
			Assert.Equal(2, changes);
			not.Deactivate();
			operand.Value = true;
			Assert.Equal(2, changes);
		}

		private sealed class Count : CommandManager.Command
		{
			public int Value;
			public Count(CommandManager manager) : base(manager) { }
			public override string Name { get { return "Count"; } }
			protected internal override void Perform() { Value++; }
			protected internal override void Reverse() { Value--; }
		}

		// An undo step is reversed once: rolling back a command that is undone already changes
		// nothing.
		[Fact]
		public void RollbackOfAnUndoneCommandReversesNothing()
		{
			var manager = new CommandManager();
			var command = new Count(manager);
			command.Execute();
			Assert.True(manager.Undo());
			command.Rollback();
			Assert.Equal(0, command.Value);
			Assert.True(manager.Redo());
			Assert.Equal(1, command.Value);
		}
	}
}
