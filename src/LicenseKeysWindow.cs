/// <summary>
/// Lets the player enter a base-game license key and expansion keys and switch each installed
/// expansion on or off. SubclassInit builds the controls once. Expansions reported as Missing get
/// only a label, so their toggle and textbox slots stay null. SubclassPreShow sets the buy button
/// and locks or clears each field from the current settings and statuses. The Save delegate
/// validates any new keys and writes the settings to disk. It then recomputes each expansion's
/// status, derives the global trial flags, and closes the window only if no key was rejected.
/// </summary>
public class LicenseKeysWindow : AbstractZenmevelWindow
{
	public static LicenseKeysWindow Instance = new LicenseKeysWindow();
	
	const Expansion MostRecentExpansionToShow = Expansion.DestroyerOfWorlds;
	/// <summary>
	/// Expansions from this value upward cannot be unlocked by a key typed here. Their textbox is
	/// hidden, and without other proof of ownership they can only run as trials.
	/// </summary>
	public const Expansion EarliestNonLicenseKeyExpansion = Expansion.Vengeance;
	/// <summary>
	/// Sizes both control arrays and bounds every expansion loop. Each slot index is the
	/// expansion's integer value minus one.
	/// </summary>
	const int NumberOfExpansionElements = 6;
	
	ZenmevelTextbox licenseKeyTextbox = null;
	ZenmevelTextbox[] expansionLicenseKeyTextboxes = new ZenmevelTextbox[NumberOfExpansionElements];
	ZenmevelToggle[] expansionEnabledToggles = new ZenmevelToggle[NumberOfExpansionElements];
	ZenmevelButton buyLicenseButton = null;
	ZenmevelButton cancelButton = null;
	
	public string BuyLocation = "http://www.store.example/buy.php";
	public bool IsUpdateDisabled = false;
	public bool IsTrialDisabled = false;
	
	private LicenseKeysWindow() : base(WindowOrderTier.Bottom)
	{
		AllowsDragging = false;
	}
	
	protected override void SubclassReinitializeForNewGame()
	{
		//nothing
	}
	
	protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("LicenseKeysHeader");

        this.BeginRow();
        this.AddLabel(260, 20, Language.Current.GetValue("LicenseKeyMain"));
        this.licenseKeyTextbox = this.AddTextbox(300, 20, "");
        this.EndRow();

        this.AddLabel(460, 20, Language.Current.GetValue("LicenseKeyExpansions"), FontType.BlackSemiSmall);
        this.AddLabel(460, 80, Language.Current.GetValue("LicenseKeyExpansionsExplanation"), FontType.LightSmall);
        // Missing expansions get only a label, which leaves their toggle and textbox slots null.
        // The Save and PreShow loops both skip those slots.
        for (Expansion expansionLoop = Expansion.ZenithRemnant; (int)expansionLoop <= NumberOfExpansionElements; ++expansionLoop)
        {
			this.BeginRow();
	        if (Game.GetExpansionStatus(expansionLoop) == ExpansionsStatus.Missing)
				this.AddLabel(460, 20, Language.Current.GetValue("Expansion" + (int)expansionLoop + "NameFull") + " " + Language.Current.GetValue("ExpansionMissing"));
			else
			{
				this.expansionEnabledToggles[(int)expansionLoop - 1] = this.AddToggle(300, 20, Language.Current.GetValue("Expansion" + (int)expansionLoop + "NameFull"), null);
				this.expansionLicenseKeyTextboxes[(int)expansionLoop - 1] = this.AddTextbox(300, 20, "");
			}
	        this.EndRow();
		}
        this.AddLabel(460, 30, Language.Current.GetValue("PostVotMLicenseKeyExpansionsExplanation"), FontType.LightSmall);

        this.AddLabel(20, 20, "");
        this.BeginRow();
        this.buyLicenseButton = this.AddButton(115, 26, Language.Current.GetValue("BuyLicense"),
                delegate
                {
	                System.Diagnostics.Process.Start(BuyLocation);
                });
        this.cancelButton = this.AddButton(115, 26, Language.Current.GetValue("Cancel"),
                delegate
                {
                    ShouldBeDrawnNextGUIFrame = false;
                    MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                });
        ZenmevelButton saveButton = this.AddButton(115, 26, Language.Current.GetValue("Save"),
                delegate
                {
					string additionalText = string.Empty;
                    string errorText = string.Empty;
                    // A new base key is only read from the textbox while the saved key is invalid.
                    // Once a key is stored, the textbox shows the unlocked message and this branch
                    // is skipped.
                    if (!Game.Instance.IsValidLicenseKey(Game.Instance.GameSettings.LicenseKey))
                    {
                        // Spaces, tabs and line breaks are stripped so a pasted key with stray
                        // whitespace still validates. An empty result means nothing was entered
                        // and no error is reported.
                        string trimmedUpLicenseText = this.licenseKeyTextbox.GetText().Replace(" ", "").Replace("\t", "").Replace("\n", "").Replace("\r", "");
                        if (trimmedUpLicenseText != "")
                        {
                            if (Game.Instance.IsValidLicenseKey(trimmedUpLicenseText))
                            {
                                Game.Instance.GameSettings.LicenseKey = trimmedUpLicenseText;
                                Game.Instance.GameSettings.SaveToDisk();
                                Game.Instance.IsTrialModeBaseGame = false;
                                licenseKeyTextbox.SetText(Language.Current.GetValue("BaseGameUnlocked"));
                                additionalText += Language.Current.GetValue("InvalidKeyBaseGameSuffix");
                            }
                            else
                            {
	                            errorText += Language.Current.GetValue("InvalidKeyBaseGameSuffix");
                            }
                        }
                    }
                    for (Expansion expansionLoop = Expansion.ZenithRemnant; (int)expansionLoop <= NumberOfExpansionElements; ++expansionLoop)
                    {
						this.BeginRow();
				        if (Game.GetExpansionStatus(expansionLoop) != ExpansionsStatus.Missing)
				        {
							ZenmevelToggle expansionCheckbox = this.expansionEnabledToggles[(int)expansionLoop - 1];
							bool isOn = expansionCheckbox.GetIsOn();
							// The setting is rewritten unless it is already disabled and the
							// toggle is off. For example, disabled with the toggle on writes false
							// and saves. Not disabled with the toggle on also rewrites false.
							// Writing also asks the lobby options to repopulate.
							if (!Game.Instance.GameSettings.ExpansionsDisabled[(int)expansionLoop] || Game.Instance.GameSettings.ExpansionsDisabled[(int)expansionLoop] == isOn)
							{
								LobbyOptions.Instance.NeedToPopulateControlsFromSettings = true;
								LobbyOptions.Instance.NeedToPopulateOptionsFromControls = true;
								Game.Instance.GameSettings.ExpansionsDisabled[(int)expansionLoop] = !isOn;
								Game.Instance.GameSettings.SaveToDisk();
							}
							
							// Ownership shown by something other than a license key needs no key.
							// Otherwise the stored key is tried first, then the textbox.
							bool stillDisabled = !Game.CheckForNonLicenseKeyProofOfExpansionOwnership((int)expansionLoop); //without other proof of ownership, check against the license key
							if (stillDisabled)
							{
								if ((int)expansionLoop < (int)EarliestNonLicenseKeyExpansion)
								{
									// A valid stored key counts as owned without reading the
									// textbox.
									if (Game.Instance.GameSettings.ExpansionLicenseKeys[(int)expansionLoop] != string.Empty && Game.Instance.IsValidExpansionKey(Game.Instance.GameSettings.ExpansionLicenseKeys[(int)expansionLoop], expansionLoop, true))
										stillDisabled = false;
									else
									{
										stillDisabled = true;
										string trimmedUpExpansionText = expansionLicenseKeyTextboxes[(int)expansionLoop - 1].GetText().Replace(" ", "").Replace("\t", "").Replace("\n", "").Replace("\r", "");
										if (trimmedUpExpansionText != "")
										{
											// A valid key is saved at once and replaced in the
											// textbox by the unlocked message. Its expansion name
											// is added to the success list, one name per line.
											if (Game.Instance.IsValidExpansionKey(trimmedUpExpansionText, expansionLoop, true))
											{
												Game.Instance.GameSettings.ExpansionLicenseKeys[(int)expansionLoop] = trimmedUpExpansionText;
												Game.Instance.GameSettings.SaveToDisk();
												this.expansionLicenseKeyTextboxes[(int)expansionLoop - 1].SetText(Language.Current.GetValue("ExpansionUnlocked"));
												if (additionalText != string.Empty)
													additionalText += "\n";
												additionalText += Language.Current.GetValue("Expansion" + (int)expansionLoop + "NameFull");
												stillDisabled = false;
											}
											else
											{
											if (errorText != string.Empty)
												errorText += "\n";
											// A rejected key adds the expansion name to the error
											// list. That keeps the window open and names the
											// expansion in the popup.
											errorText += Language.Current.GetValue("Expansion" + (int)expansionLoop + "NameFull");
											}
										}
									}
								}
								else
									stillDisabled = true;
							}
							// Status comes from ownership and the toggle. Unowned and on gives
							// TrialOnly, unowned and off gives DisabledTrial, owned and on gives
							// Available, and owned and off gives DisabledFull.
							if (stillDisabled)
							{
								if (isOn)
									Game.ExpansionStatusesInternal[(int)expansionLoop] = ExpansionsStatus.TrialOnly;
								else
									Game.ExpansionStatusesInternal[(int)expansionLoop] = ExpansionsStatus.DisabledTrial;
							}
							else
							{
								if (isOn)
									Game.ExpansionStatusesInternal[(int)expansionLoop] = ExpansionsStatus.Available;
								else
									Game.ExpansionStatusesInternal[(int)expansionLoop] = ExpansionsStatus.DisabledFull;
							}
						}
					}
					// With a licensed base game, trial mode depends only on whether any expansion
					// is TrialOnly. With a trial base game, trial mode stays on and only the
					// expansion-trial flag follows the scan.
					if (!Game.Instance.IsTrialModeBaseGame)
					{
						bool foundTrial = false;
						for (int exLoop = 0; exLoop < Game.ExpansionStatusesInternal.Length; ++exLoop)
						{
							ExpansionsStatus status = Game.ExpansionStatusesInternal[exLoop];
							if (status != ExpansionsStatus.TrialOnly)
								continue;
							foundTrial = true;
						}
						if (foundTrial)
						{
							Game.IsTrialMode = true;
							Game.IsExpansionTrial = true;
						}
						else
						{
							Game.IsTrialMode = false;
							Game.IsExpansionTrial = false;
						}
					}
					else
					{
						Game.IsTrialMode = true;
						bool foundExpansionTrial = false;
						for (int exLoop = 0; exLoop < Game.ExpansionStatusesInternal.Length; ++exLoop)
						{
							ExpansionsStatus status = Game.ExpansionStatusesInternal[exLoop];
							if (status != ExpansionsStatus.TrialOnly)
								continue;
							foundExpansionTrial = true;
						}
						if (foundExpansionTrial)
							Game.IsExpansionTrial = true;
						else
							Game.IsExpansionTrial = false;
					}
					// Music lists are rebuilt after the statuses change.
					Game.Instance.PopulateMusicLists();
					if (errorText != string.Empty || additionalText != string.Empty)
					{
						// Successes come first, errors follow after a wider gap, and a single
						// popup shows whichever parts are present.
						string finalText = string.Empty;
						if (additionalText != string.Empty)
						{
							finalText = finalText + Language.Current.GetValue("LicenseKey_Succesful_Header") + "\n\n" + additionalText + "\n\n" + Language.Current.GetValue("LicenseKey_Succesful_Suffix");
						}
						if (errorText != string.Empty)
						{
							if (finalText != string.Empty)
								finalText += "\n\n\n\n";
							finalText = finalText + Language.Current.GetValue("InvalidKeyT") + " " + Language.Current.GetValue("InvalidKeyMidfix") + "\n\n" + errorText + "\n\n" + Language.Current.GetValue("InvalidKey1") + "\n" + Language.Current.GetValue("InvalidKey2");
						}
						if (finalText != string.Empty)
							Popup.Instance.Show(finalText);
					}
					// The window stays open when any key was rejected, so the player can correct
					// it.
					if (errorText == string.Empty)
					{
						ShouldBeDrawnNextGUIFrame = false;
					}
                });
        this.EndRow();

        this.SetFromControls();
        // The save button is right-aligned to the window's width, and cancel sits 10 units to its
        // left. This runs after SetFromControls so the bounds are already laid out.
        saveButton.childBounds.x = this.Bounds.width - saveButton.childBounds.width;
		cancelButton.childBounds.x = saveButton.childBounds.x - 10 - cancelButton.childBounds.width;
    }
	
	protected override void SubclassPreShow()
	{
		// Some vendor codes blank the buy location, which hides the buy button below. Others also
		// set the update or trial flags, and one substitutes its own store address. Codes not
		// listed keep the current values.
		switch (Game.VendorCode)
		{
			case "IMPULSE":
				this.BuyLocation = "";
				this.IsUpdateDisabled = true;
				break;
			case "REALGAMES": //no store
				this.BuyLocation = "";
				break;
			case "TGC":
				this.BuyLocation = "";
				this.IsTrialDisabled = true;
				break;
			case "NOVIY":
				this.BuyLocation = "";
				break;
			case "YAWMA":
				this.BuyLocation = "http://www.vendor.example/games/game";
				break;
		}
		if (BuyLocation == "")
			buyLicenseButton.IsVisible = false;
		// With a valid key, the base textbox is locked and shows the unlocked message. Without
		// one, it is cleared for entry and the cancel button reads as continuing the trial.
		if (Game.Instance.IsValidLicenseKey(Game.Instance.GameSettings.LicenseKey))
		{
			this.licenseKeyTextbox.SetText(Language.Current.GetValue("BaseGameUnlocked"));
			this.licenseKeyTextbox.IsEnabled = false;
			this.cancelButton.SetText(Language.Current.GetValue("Cancel"));
		}
		else
		{
			this.licenseKeyTextbox.SetText("");
			this.licenseKeyTextbox.IsEnabled = true;
			this.cancelButton.SetText(Language.Current.GetValue("ContinueTrial"));
		}
		for (Expansion expansionLoop = Expansion.ZenithRemnant; (int)expansionLoop <= NumberOfExpansionElements; ++expansionLoop)
		{
			ZenmevelToggle toggle = this.expansionEnabledToggles[(int)expansionLoop - 1];
			ZenmevelTextbox textbox = this.expansionLicenseKeyTextboxes[(int)expansionLoop - 1];
			// Null slots belong to missing expansions that got no controls in SubclassInit.
			if (toggle == null || textbox == null)
				continue;
			// The toggle shows whether the expansion is currently active in any form. Trial and
			// full both count as on.
			switch(Game.GetExpansionStatus(expansionLoop))
			{	
				case ExpansionsStatus.Missing:
					toggle.SetIsOn(false);
					break;
				case ExpansionsStatus.DisabledTrial:
				case ExpansionsStatus.DisabledFull:
					toggle.SetIsOn(false);
					break;
				case ExpansionsStatus.TrialOnly:
				case ExpansionsStatus.Available:
					toggle.SetIsOn(true);
					break;
			}
			// An owned expansion has its textbox locked with the unlocked message. An expansion
			// that cannot take a key has it hidden. Any other expansion gets an empty, editable
			// box.
			if (Game.ExpansionStatusesInternal[(int)expansionLoop] == ExpansionsStatus.Available || Game.ExpansionStatusesInternal[(int)expansionLoop] == ExpansionsStatus.DisabledFull)
			{
				textbox.SetText(Language.Current.GetValue("ExpansionUnlocked"));
				textbox.IsEnabled = false;
			}
			else if ((int)expansionLoop >= (int)EarliestNonLicenseKeyExpansion)
			{
				textbox.IsVisible = false;
				textbox.IsEnabled = false;
			}
			else
			{
				textbox.SetText("");
				textbox.IsEnabled = true;
			}
			this.EndRow();
		}
	}
	
	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return base.SubclassPreRender();
	}
}
