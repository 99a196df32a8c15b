using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Project;
using Xunit;

namespace MELMEREN.Tests
{
	// Pieces the IDE's debugger and project service needed: a dotted name built from its parts,
	// and the project validator's two modes.
	public class IdeBuildLeftoversTests
	{
		private sealed class FixedProjectValidator : ProjectValidator
		{
			private readonly string problem;

			public FixedProjectValidator(Project project, string problem) : base(project) { this.problem = problem; }

			protected override string ValidateImpl(ProjectValidatorEventArgs e)
			{
				Assert.Same(Project, e.Project);
				return problem;
			}
		}

		[Fact]
		public void GeneralNameFromPartsKeepsTheFirstPartAtTheHead()
		{
			GeneralName name = new GeneralName("System.Threading.ThreadAbortException".Split('.'));
			Assert.Equal("System", name.Name.Identifier);
			Assert.Equal("Threading", name.Tail.Name.Identifier);
			Assert.Equal("ThreadAbortException", name.Tail.Tail.Name.Identifier);
			Assert.Null(name.Tail.Tail.Tail);
			Assert.Equal(string.Empty, name.Alias);
		}

		[Fact]
		public void ValidatorReportsOrThrowsByMode()
		{
			string message;
			Assert.True(new FixedProjectValidator(new Project(null, "p"), null).Validate(false, out message));
			Assert.Null(message);

			ProjectValidator bad = new FixedProjectValidator(new Project(null, "p"), "The project is bad.");
			Assert.False(bad.Validate(false, out message));
			Assert.Equal("The project is bad.", message);
			InvalidProjectException e = Assert.Throws<InvalidProjectException>(() => bad.Validate(true));
			Assert.Equal("The project is bad.", e.Message);
		}
	}
}
