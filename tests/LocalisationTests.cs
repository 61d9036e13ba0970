/*
 * Switches LocalisationUtility through every Language value and checks that each LabelID gives
 * non-empty text, then that no missing-label message reached the log.
 */
using System;
using Xunit;

public class LocalisationTests
{
	[Fact]
	public void EveryLabelHasTextInEveryLanguage()
	{
		Scene.Fresh();
		Scene.Data();
		foreach (Language language in Enum.GetValues(typeof(Language)))
		{
			LocalisationUtility.Language = language;
			Assert.Equal(language, LocalisationUtility.Language);
			foreach (LabelID id in Enum.GetValues(typeof(LabelID)))
				Assert.False(string.IsNullOrEmpty(LocalisationUtility.GetLabel(id)), language + " " + id);
		}
		// GetLabel's own check reports a label missing in a language.
		Assert.DoesNotContain(Scene.Log, l => l.Contains("has no data attributed"));
	}
}
