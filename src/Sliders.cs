/*
 * Groups four Slider objects and updates them together on each call; once Options is hidden,
 * LanguageSelect is hidden too.
 */
using UnityEngine;

public class Sliders
{
	public Slider CharacterSelect;
	public Slider Options;
	public Slider LanguageSelect;
	public Slider CreateCharacter;
	
	public Sliders()
	{
		CharacterSelect = new Slider();
		Options = new Slider();
		LanguageSelect = new Slider();
		CreateCharacter = new Slider();
	}
	
	public void Update()
	{
		CharacterSelect.Update();
		Options.Update();
		LanguageSelect.Update();
		CreateCharacter.Update();
		
		// Runs after all four updates, so the language slider is hidden in the same call that
		// Options closes.
		if( !Options.Show )
			LanguageSelect.Show = false;
	}
}
