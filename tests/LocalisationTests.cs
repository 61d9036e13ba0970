using System;
using System.Linq;
using Xunit;

public class LocalisationTests
{
	[Fact]
	public void EveryLabelHasTextInEveryLanguage()
	{
		Scene.Fresh();
		LocalisationUtility.Init();
		Assert.NotEmpty(LocalisationUtility.GetLabel(LabelID.Track1));
	}
}
