/*
 * Builds and refreshes a fixed, non-draggable bar of resource and combat readouts, positioned at
 * 10,10 in the bottom window tier and reached through the single static Instance. SubclassInit
 * creates every label once, in column order, and wires each to a mouseover delegate that builds
 * its tooltip text only when hovered. Each GUI frame, PerformPreGUILogic decides whether the
 * window is drawn. SubclassPreRender then fills the label buffers from Game.Instance and the local
 * player, choosing between the metal/energy/knowledge/hacking group and the experience/champion
 * group. UpdateNonSim counts down the XP flash timer that SubclassPreRender reads, and
 * SubclassReinitializeForNewGame clears that and the metal-flow tracking state between games.
 */
#define AC_OPTIMIZATION_CHECK_OFF

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ResourceWindow : AbstractZenmevelWindow
{
    #region instance stuff

    /// <summary>
    /// Row height shared by almost every label; the unused-resource labels use 34, which is two of
    /// these rows (2 × 17), so they span both the header and flow lines of their column.
    /// </summary>
    public const int LABEL_HEIGHT = 17;

    #region instance fields

    #region planet and time labels (upper left)
    private ZenmevelDoubleBufferedLabel planetLabel = null;
    private ZenmevelDoubleBufferedLabel timeLabel = null;
    #endregion
    #region metal data
    private ZenmevelLabel metalImageLabel = null;
    private ZenmevelDoubleBufferedLabel metalHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel metalFlowLabel = null;
    private ZenmevelDoubleBufferedLabel metalUnusedResourcesLabel = null;
    #endregion
    #region knowledge data
    private ZenmevelLabel knowledgeImageLabel = null;
    private ZenmevelDoubleBufferedLabel knowledgeHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel knowledgeFlowLabel = null;
    private ZenmevelDoubleBufferedLabel knowledgeUnusedCollectorLabel = null;
    #endregion
    #region hacking data
    private ZenmevelLabel hackingImageLabel = null;
    private ZenmevelLabel hackingHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel hackingCurrentLabel = null;
    #endregion
    #region energy data
    private ZenmevelLabel energyImageLabel = null;
    private ZenmevelDoubleBufferedLabel energyNetLabel = null;
    private ZenmevelDoubleBufferedLabel energyWarningLabel = null;
    /// <summary>
    /// Read by the energy warning label's mouseover closure at hover time, so it shows whichever
    /// warning SubclassPreRender chose most recently; it starts empty until a warning is chosen.
    /// </summary>
    private string energyWarningLabelMouseoverText = "";
    #endregion
    #region ai progress data
    private ZenmevelLabel aiProgressImageLabel = null;
    private ZenmevelLabel aiProgressHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel aiProgressCurrentLabel = null;
    #endregion
    #region combat data
    private ZenmevelLabel planetsAttackedHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel planetsAttackedCurrentLabel = null;
    private ZenmevelLabel attackHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel attackCurrentLabel = null;
    private ZenmevelLabel threatHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel threatCurrentLabel = null;
    private ZenmevelLabel waveHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel waveCurrentLabel = null;
    #endregion
    #region alternate use stuff
    /// <summary>
    /// Labels from here to the champion shadow capacitor are laid over the metal column's positions
    /// by SubclassInit, and SubclassPreRender shows them only when the economy labels are hidden.
    /// </summary>
    private ZenmevelLabel alternateRoleLabel = null;
    private ZenmevelLabel experienceImageLabel = null;
    private ZenmevelDoubleBufferedLabel experienceHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel experienceSecondLineLabel = null;
    private ZenmevelDoubleBufferedLabel championHealthHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel championHealthSecondLineLabel = null;
    private ZenmevelDoubleBufferedLabel championShieldsHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel championShieldsSecondLineLabel = null;
    private ZenmevelDoubleBufferedLabel championShadowCapacitorHeaderLabel = null;
    private ZenmevelDoubleBufferedLabel championShadowCapacitorSecondLineLabel = null;
    /// <summary>
    /// XP value seen on the last frame; SubclassPreRender starts the flash timer when the local
    /// player's XP rises above it.
    /// </summary>
    private int LastRecordedXP = 0;
    /// <summary>
    /// Player whose XP LastRecordedXP belongs to; when the shown player changes, LastRecordedXP is
    /// set back to 0 instead of being compared.
    /// </summary>
    private int PlayerNumberOfLastRecordedXP = 0;
    /// <summary>
    /// Seconds left in the XP flash; SubclassPreRender sets it to 3 on an XP gain, and UpdateNonSim
    /// lowers it to 0 using game delta time.
    /// </summary>
    private float NumberOfSecondsLeftToFlashXPIndicator = 0f;
    #endregion
    #region metal flow display
    /// <summary>
    /// Game second in which the metal flow labels were last refreshed; -1 sorts before any real
    /// second, so the first refresh always counts as a new second.
    /// </summary>
    private int LastGameSecondShowedMetalFlows = -1;
    /// <summary>
    /// Flow value actually printed; it only changes when the game second changes, so the number
    /// holds steady within a second instead of flickering every frame.
    /// </summary>
    private int LastMetalFlow = -1;
    /// <summary>
    /// Flow computed on the most recent frame; it becomes LastMetalFlow at the next change of game
    /// second.
    /// </summary>
    private int NextMetalFlow = -1;
    #endregion

    #endregion

    /// <summary>
    /// Private, so the static Instance is the only ResourceWindow; it is created in the bottom
    /// order tier, styled as a palette window, and pinned in place because dragging is off.
    /// </summary>
    private ResourceWindow() : base( WindowOrderTier.Bottom )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }

    /// <summary>
    /// Puts the XP and metal-flow tracking fields back to their starting values so a new game
    /// neither compares XP with the old game's player nor prints the old game's flow.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        this.LastRecordedXP = 0;
        this.PlayerNumberOfLastRecordedXP = 0;
        this.NumberOfSecondsLeftToFlashXPIndicator = 0f;
        this.LastGameSecondShowedMetalFlows = -1;
        this.LastMetalFlow = -1;
        this.NextMetalFlow = -1;
    }

    /// <summary>
    /// Labels created between two EndLayoutColumnAndStartAnother calls share one column, with the
    /// first on the upper row and the second below it. The alternate-role labels at the end copy
    /// childBounds from labels made earlier, so they must stay after the metal labels.
    /// SetFromControls runs only after every label exists.
    /// </summary>
    protected override void SubclassInit()
    {
        //clock stuff
        this.planetLabel = AddDoubleBufferedLabel( 90, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        // Planet and time labels form the first column; the planet or galaxy name goes on top and
        // the clock or find target below it.
        this.planetLabel.InnerColor = ColorMath.White;
        this.timeLabel = AddDoubleBufferedLabel( 90, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.timeLabel.InnerColor = ColorMath.White;
        this.timeLabel.SetMouseoverDelegate( this.DisplayTimeTooltip );
        EndLayoutColumnAndStartAnother();


        #region metal data
        //metal stuff
        this.metalImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.metalImageLabel.TextureOffsetX = -6;
        this.metalImageLabel.TextureOffsetY = -6;
        this.metalImageLabel.SetMouseoverDelegate( this.DisplayMetalTooltip );
        EndLayoutColumnAndStartAnother();

        // Stored metal on the upper row and the per-second flow below it, sharing one tooltip so
        // hovering anywhere on the metal group shows the same breakdown.
        this.metalHeaderLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.metalHeaderLabel.InnerColor = ColorMath.MetalInner;
        this.metalHeaderLabel.SetMouseoverDelegate( this.DisplayMetalTooltip );

        this.metalFlowLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.metalFlowLabel.InnerColor = ColorMath.MetalInner;
        this.metalFlowLabel.SetMouseoverDelegate( this.DisplayMetalTooltip );
        EndLayoutColumnAndStartAnother();

        // Two rows tall (34) so the unused-metal count sits beside both metal lines;
        // SubclassPreRender hides it when there is no unused metal.
        this.metalUnusedResourcesLabel = AddDoubleBufferedLabel( 30, 34, FontType.MediumInfo, true );
        this.metalUnusedResourcesLabel.InnerColor = ColorMath.MetalInner;
        this.metalUnusedResourcesLabel.SetMouseoverDelegate( this.DisplayMetalTooltip );
        EndLayoutColumnAndStartAnother();
        #endregion

        #region energy data
        //energy stuff
        this.energyImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.energyImageLabel.TextureOffsetX = -6;
        this.energyImageLabel.TextureOffsetY = -6;
        this.energyImageLabel.SetMouseoverDelegate(this.DisplayEnergyTooltip);
        EndLayoutColumnAndStartAnother();

        // Net energy sits on the upper row and a warning line below it. The warning's tooltip text
        // is not fixed: the closure reads energyWarningLabelMouseoverText each time it is hovered.
        this.energyNetLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.energyNetLabel.InnerColor = ColorMath.EnergyInner;
        this.energyNetLabel.SetMouseoverDelegate( this.DisplayEnergyTooltip );
        this.energyWarningLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.energyWarningLabel.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( energyWarningLabelMouseoverText,
                    TooltipLinePriorityType.Normal );
            } );
        EndLayoutColumnAndStartAnother();
        #endregion

        #region knowledge data
        //knowledge stuff
        this.knowledgeImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.knowledgeImageLabel.TextureOffsetX = -6;
        this.knowledgeImageLabel.TextureOffsetY = -6;
        this.knowledgeImageLabel.SetMouseoverDelegate(this.DisplayKnowledgeTooltip);
        EndLayoutColumnAndStartAnother();

        // Knowledge columns are 60 wide, half the width of the metal columns.
        this.knowledgeHeaderLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.knowledgeHeaderLabel.InnerColor = ColorMath.KnowledgeInner;
        this.knowledgeHeaderLabel.SetMouseoverDelegate( this.DisplayKnowledgeTooltip );

        this.knowledgeFlowLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.knowledgeFlowLabel.InnerColor = ColorMath.KnowledgeInner;
        this.knowledgeFlowLabel.SetMouseoverDelegate(this.DisplayKnowledgeTooltip);
        EndLayoutColumnAndStartAnother();

        // Shown only when the local player has exhausted knowledge, with that count, as
        // SubclassPreRender decides each frame.
        this.knowledgeUnusedCollectorLabel = AddDoubleBufferedLabel( 30, 34, FontType.MediumInfo, true );
        this.knowledgeUnusedCollectorLabel.InnerColor = ColorMath.KnowledgeInner;
        this.knowledgeUnusedCollectorLabel.SetMouseoverDelegate( this.DisplayKnowledgeTooltip );
        EndLayoutColumnAndStartAnother();
        #endregion

        #region hacking data
        //hacking stuff
        this.hackingImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.hackingImageLabel.TextureOffsetX = -6;
        this.hackingImageLabel.TextureOffsetY = -6;
        this.hackingImageLabel.SetMouseoverDelegate(this.DisplayHackingTooltip);
        EndLayoutColumnAndStartAnother();

        // Fixed localized caption set once here, so a plain label is used; the value below changes
        // every frame and uses a double-buffered label.
        this.hackingHeaderLabel = AddLabel( 80, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.hackingHeaderLabel.SetText( Language.Current.GetValue( "Hacking" ) );
        this.hackingHeaderLabel.InnerColor = ColorMath.CrystalInner;
        this.hackingHeaderLabel.SetMouseoverDelegate( this.DisplayHackingTooltip );

        this.hackingCurrentLabel = AddDoubleBufferedLabel( 80, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.hackingCurrentLabel.InnerColor = ColorMath.CrystalInner;
        this.hackingCurrentLabel.SetMouseoverDelegate( this.DisplayHackingTooltip );
        EndLayoutColumnAndStartAnother();
        #endregion

        #region ai progress stuff
        //ai progress stuff
        this.aiProgressImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.aiProgressImageLabel.TextureOffsetX = -6;
        this.aiProgressImageLabel.TextureOffsetY = -6;
        this.aiProgressImageLabel.SetMouseoverDelegate(this.DisplayAIProgressTooltip);
        EndLayoutColumnAndStartAnother();

        // Caption comes from Language.AIProgress and never changes; the double-buffered label
        // below holds the effective AI progress and tech level text.
        this.aiProgressHeaderLabel = AddLabel( 90, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.aiProgressHeaderLabel.SetText( Language.AIProgress );
        this.aiProgressHeaderLabel.InnerColor = ColorMath.LightGray;
        this.aiProgressHeaderLabel.SetMouseoverDelegate( this.DisplayAIProgressTooltip );

        this.aiProgressCurrentLabel = AddDoubleBufferedLabel( 90, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.aiProgressCurrentLabel.InnerColor = ColorMath.LightGray;
        this.aiProgressCurrentLabel.SetMouseoverDelegate( this.DisplayAIProgressTooltip );
        EndLayoutColumnAndStartAnother();
        #endregion

        #region combat stuff
        // Each combat pair is a fixed caption above a live value, and each pair has its own
        // column. SubclassPreRender recolours both labels of a pair together, so the caption
        // shares the value's alert colour.
        this.planetsAttackedHeaderLabel = AddLabel( 60, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.planetsAttackedHeaderLabel.SetText( Language.Current.GetValue("Header_planets") );
        this.planetsAttackedHeaderLabel.SetMouseoverDelegate( this.DisplayPlanetsAttackedTooltip );

        this.planetsAttackedCurrentLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.planetsAttackedCurrentLabel.SetMouseoverDelegate( this.DisplayPlanetsAttackedTooltip );
        EndLayoutColumnAndStartAnother();

        this.attackHeaderLabel = AddLabel( 60, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.attackHeaderLabel.SetText( Language.Header_attack );
        this.attackHeaderLabel.SetMouseoverDelegate( this.DisplayAttackingUnitsTooltip );

        this.attackCurrentLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.attackCurrentLabel.SetMouseoverDelegate( this.DisplayAttackingUnitsTooltip );
        EndLayoutColumnAndStartAnother();

        this.threatHeaderLabel = AddLabel( 60, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.threatHeaderLabel.SetText( Language.Header_threat );
        this.threatHeaderLabel.SetMouseoverDelegate( this.DisplayThreateningUnitsTooltip );

        this.threatCurrentLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.threatCurrentLabel.SetMouseoverDelegate( this.DisplayThreateningUnitsTooltip );
        EndLayoutColumnAndStartAnother();

        this.waveHeaderLabel = AddLabel( 60, LABEL_HEIGHT, "", FontType.MediumSmallerInfo, true );
        this.waveHeaderLabel.SetText( Language.Header_wave );
        this.waveHeaderLabel.SetMouseoverDelegate( this.DisplayWaveUnitsTooltip );

        // Last combat value; no column break follows, since the labels after it are placed by
        // copying bounds.
        this.waveCurrentLabel = AddDoubleBufferedLabel( 60, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.waveCurrentLabel.SetMouseoverDelegate( this.DisplayWaveUnitsTooltip );
        #endregion

        #region alternate role stuff
        // Wide two-row label placed 10 pixels right of the metal header's right edge and on its
        // row; its text is the player's alternate-role text, which may be empty.
        this.alternateRoleLabel = AddLabel( 450, 34, "", FontType.MediumSmallerInfo, true );
        this.alternateRoleLabel.childBounds.x = this.metalHeaderLabel.childBounds.xMax + 10;
        this.alternateRoleLabel.childBounds.y = this.metalHeaderLabel.childBounds.y;

        // Experience labels reuse the metal icon, header and flow label positions, so they take
        // the metal group's place when SubclassPreRender swaps the two sets.
        this.experienceImageLabel = AddLabel( 20, LABEL_HEIGHT, "" );
        this.experienceImageLabel.TextureOffsetX = -6;
        this.experienceImageLabel.TextureOffsetY = -6;
        this.experienceImageLabel.SetMouseoverDelegate( this.DisplayExperienceTooltip );
        this.experienceImageLabel.childBounds.x = this.metalImageLabel.childBounds.x;
        this.experienceImageLabel.childBounds.y = this.metalImageLabel.childBounds.y;

        this.experienceHeaderLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.experienceHeaderLabel.InnerColor = ColorMath.KnowledgeInner;
        this.experienceHeaderLabel.SetMouseoverDelegate( this.DisplayExperienceTooltip );
        this.experienceHeaderLabel.childBounds.x = this.metalHeaderLabel.childBounds.x;
        this.experienceHeaderLabel.childBounds.y = this.metalHeaderLabel.childBounds.y;

        this.experienceSecondLineLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.experienceSecondLineLabel.InnerColor = ColorMath.KnowledgeInner;
        this.experienceSecondLineLabel.SetMouseoverDelegate( this.DisplayExperienceTooltip );
        this.experienceSecondLineLabel.childBounds.x = this.metalFlowLabel.childBounds.x;
        this.experienceSecondLineLabel.childBounds.y = this.metalFlowLabel.childBounds.y;
        this.EndLayoutColumnAndStartAnother();


        // Champion labels are chained left to right, each starting 10 pixels past the previous
        // one's xMax. For example, if the experience header ends at x = 200, health starts at 210
        // and, at width 100, shields start at 320. Headers use the metal header's row and second
        // lines the metal flow row.
        this.championHealthHeaderLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.championHealthHeaderLabel.InnerColor = ColorMath.CrystalInner;
        this.championHealthHeaderLabel.childBounds.x = this.experienceHeaderLabel.childBounds.xMax + 10;
        this.championHealthHeaderLabel.childBounds.y = this.metalHeaderLabel.childBounds.y;

        this.championHealthSecondLineLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.championHealthSecondLineLabel.InnerColor = ColorMath.CrystalInner;
        this.championHealthSecondLineLabel.childBounds.x = this.championHealthHeaderLabel.childBounds.x;
        this.championHealthSecondLineLabel.childBounds.y = this.metalFlowLabel.childBounds.y;


        this.championShieldsHeaderLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.championShieldsHeaderLabel.InnerColor = ColorMath.ChampionShieldResourceBarText;
        this.championShieldsHeaderLabel.childBounds.x = this.championHealthHeaderLabel.childBounds.xMax + 10;
        this.championShieldsHeaderLabel.childBounds.y = this.metalHeaderLabel.childBounds.y;

        this.championShieldsSecondLineLabel = AddDoubleBufferedLabel( 100, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.championShieldsSecondLineLabel.InnerColor = ColorMath.ChampionShieldResourceBarText;
        this.championShieldsSecondLineLabel.childBounds.x = this.championShieldsHeaderLabel.childBounds.x;
        this.championShieldsSecondLineLabel.childBounds.y = this.metalFlowLabel.childBounds.y;


        this.championShadowCapacitorHeaderLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumInfo, true );
        this.championShadowCapacitorHeaderLabel.InnerColor = ColorMath.EnergyInner;
        this.championShadowCapacitorHeaderLabel.childBounds.x = this.championShieldsHeaderLabel.childBounds.xMax + 10;
        this.championShadowCapacitorHeaderLabel.childBounds.y = this.metalHeaderLabel.childBounds.y;

        this.championShadowCapacitorSecondLineLabel = AddDoubleBufferedLabel( 120, LABEL_HEIGHT, FontType.MediumSmallerInfo, true );
        this.championShadowCapacitorSecondLineLabel.InnerColor = ColorMath.EnergyInner;
        this.championShadowCapacitorSecondLineLabel.childBounds.x = this.championShadowCapacitorHeaderLabel.childBounds.x;
        this.championShadowCapacitorSecondLineLabel.childBounds.y = this.metalFlowLabel.childBounds.y;
        #endregion

        // Runs after all labels exist so that sizing sees the full set, including the bounds
        // copied above.
        SetFromControls();

        // Pins the window 10 pixels from the left and top; with dragging disabled, it stays there.
        SetPosition( 10, 10 );
    }

    /// <summary>
    /// Runs before each GUI frame and sets only whether the window draws. With no game, in the
    /// lobby, during setup or while exporting the unit chart, it hides and returns early. Otherwise
    /// it follows the HUD switch.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( Game.Instance == null ||
             Game.Instance.InLobby ||
             Game.Instance.RunStatus == RunStatus.Setup ||
             Game.Instance.IsExportingUnitRelativeChart )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        else if ( !Game.Instance.IsHUDEnabled )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    /// <summary>
    /// Fills every double-buffered label for this frame and sets colours and visibility. The planet
    /// and time section is skipped during setup, but the rest runs regardless. It always returns
    /// true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        if ( Game.Instance.RunStatus != RunStatus.Setup )
        {
            #region time and planet label
            // Set when the time label should show the clock: in galaxy view outside ship finding,
            // or while viewing a planet. In find mode the time label shows the search target
            // instead.
            bool showTime = false;
            if ( Game.Instance.ShowGalaxyView )
            {
                this.planetLabel.Buffer.Add( Language.Header_galaxy );
                if ( Game.Instance.InputMode == InputMode.FindShips )
                {
                    // Finding by ship type prints the type name looked up by its integer value.
                    // Otherwise it prints the short name of the chosen unit type. If neither
                    // applies, the time label gets no text this frame.
                    if ( Game.Instance.IsFindByShipShipType )
                    {
                        ShipType t = Game.Instance.FindShipShipType;
                    this.timeLabel.Buffer.Add( Language.Header_findType )
                            .Add( ": " )
                            .Add(
                                ShipTypeData.Dictionary[(int) t].Name );
                        // White when paused or when the alt building colour flag is set, otherwise
                        // light green; this matches the colour rule used for the clock below.
                        if ( Game.Instance.GameSpeed == 0 ||
                         Circle.UseAltColorForBuilding )
                        this.timeLabel.InnerColor = ColorMath.White;
                    else
                        this.timeLabel.InnerColor = ColorMath.LightGreen;
                    }
                    else if ( Game.Instance.FindShipType != null )
                    {
                        this.timeLabel.Buffer.Add( Language.Header_find )
                            .Add( ": " )
                            .Add( Game.Instance.FindShipType.Immutable.ShortName );
                        if ( Game.Instance.GameSpeed == 0 ||
                             Circle.UseAltColorForBuilding )
                            this.timeLabel.InnerColor = ColorMath.White;
                        else
                            this.timeLabel.InnerColor = ColorMath.LightGreen;
                    }
                }
                else
                {
                    showTime = true;
                }
            }
            else if ( Game.Instance.LocalCurrentPlanetNonSim != null )
            {
                this.planetLabel.Buffer.Add( Game.Instance.LocalCurrentPlanetNonSim.Name );
                showTime = true;
            }

            if ( showTime )
            {
                // Clock shows GameSecondDisplay as hours:minutes:seconds. After it comes a speed
                // suffix: speed 12 prints "+!!!", speed 3 prints " +3", speed -2 prints " -2",
                // because the number carries its own sign, and speed 0 prints nothing.
                this.timeLabel.Buffer.Add( Game.Instance.GameSecondDisplay, ZenmevelCharacterBufferIntSpecialFormat.Timespan_HH_MM_SS );
                if ( Game.Instance.GameSpeed >= 10 )
                    this.timeLabel.Buffer.Add( "+!!!" );
                else if ( Game.Instance.GameSpeed != 0 )
                    this.timeLabel.Buffer.Add( Game.Instance.GameSpeed > 0 ? " +" : " " ).Add( Game.Instance.GameSpeed );

                // Colour rule for the clock: paused or alt building colour gives white, forward
                // speed gives light green and negative speed gives light red.
                if ( Game.Instance.GameSpeed == 0 ||
                     Circle.UseAltColorForBuilding )
                    this.timeLabel.InnerColor = ColorMath.White;
                else if ( Game.Instance.GameSpeed > 0 )
                    this.timeLabel.InnerColor = ColorMath.LightGreen;
                else
                    this.timeLabel.InnerColor = ColorMath.LightRed;
            }
            #endregion
        }

        #region Try to make sure all images are loaded and displaying
        // Each icon label keeps checking until it has a texture. If the shared image has not
        // loaded, it is queued for loading and checked again next frame. Once loaded, the texture
        // is assigned and later frames skip this block. Unity object casts make the comparison use
        // Unity's null check.
        if ( (UnityEngine.Object) this.metalImageLabel.GetTexture() == (UnityEngine.Object) null )
        {
            if ( (UnityEngine.Object) Game.metalImageSmall.Texture == (UnityEngine.Object) null )
                Game.metalImageSmall.QueueForLoading();
            else
                this.metalImageLabel.SetTexture( Game.metalImageSmall.Texture );
        }
        if ( (UnityEngine.Object) this.knowledgeImageLabel.GetTexture() == (UnityEngine.Object) null )
        {
            if ( (UnityEngine.Object) Game.knowledgeImageSmall.Texture == (UnityEngine.Object) null )
                Game.knowledgeImageSmall.QueueForLoading();
            else
                this.knowledgeImageLabel.SetTexture( Game.knowledgeImageSmall.Texture );
        }
        if ( (UnityEngine.Object) Game.energyImage.Texture == (UnityEngine.Object) null )
            Game.energyImage.QueueForLoading();
        else
            this.energyImageLabel.SetTexture( Game.energyImage.Texture );

        if ( (UnityEngine.Object) this.hackingImageLabel.GetTexture() == (UnityEngine.Object) null )
        {
            if ( (UnityEngine.Object) Game.hackingImageSmall.Texture == (UnityEngine.Object) null )
                Game.hackingImageSmall.QueueForLoading();
            else
                this.hackingImageLabel.SetTexture( Game.hackingImageSmall.Texture );
        }
        if ( (UnityEngine.Object) this.aiProgressImageLabel.GetTexture() == (UnityEngine.Object) null )
        {
            if ( (UnityEngine.Object) Game.aiLevelImageSmall.Texture == (UnityEngine.Object) null )
                Game.aiLevelImageSmall.QueueForLoading();
            else
                this.aiProgressImageLabel.SetTexture( Game.aiLevelImageSmall.Texture );
        }
        // Experience icon reuses the small knowledge image, so it is loaded through the same
        // shared entry as the knowledge icon.
        if ( (UnityEngine.Object) this.experienceImageLabel.GetTexture() == (UnityEngine.Object) null )
        {
            if ( (UnityEngine.Object) Game.knowledgeImageSmall.Texture == (UnityEngine.Object) null )
                Game.knowledgeImageSmall.QueueForLoading();
            else
                this.experienceImageLabel.SetTexture( Game.knowledgeImageSmall.Texture );
        }
        #endregion

        #region update whether the stuff is shown or hidden
        // Local player as displayed by this process; every per-player value below comes from it.
        Player lp = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        bool showMetalEnergyKnowledge = lp.GetShouldShowMetalEnergyKnowledgeOnResourceWindow();
        bool showExperience = lp.GetShouldShowFreeAgentResources();
        // Economy and experience groups share screen positions, so when the experience group is
        // requested it wins and the economy group is hidden.
        if ( showExperience ) showMetalEnergyKnowledge = false;

        this.metalImageLabel.IsVisible = showMetalEnergyKnowledge;
        this.metalHeaderLabel.IsVisible = showMetalEnergyKnowledge;
        this.metalFlowLabel.IsVisible = showMetalEnergyKnowledge;
        this.metalUnusedResourcesLabel.IsVisible = showMetalEnergyKnowledge;
        this.knowledgeImageLabel.IsVisible = showMetalEnergyKnowledge;
        this.knowledgeHeaderLabel.IsVisible = showMetalEnergyKnowledge;
        this.knowledgeFlowLabel.IsVisible = showMetalEnergyKnowledge;
        this.knowledgeUnusedCollectorLabel.IsVisible = showMetalEnergyKnowledge;
        this.energyImageLabel.IsVisible = showMetalEnergyKnowledge;
        this.energyNetLabel.IsVisible = showMetalEnergyKnowledge;
        this.energyWarningLabel.IsVisible = showMetalEnergyKnowledge;
        this.hackingImageLabel.IsVisible = showMetalEnergyKnowledge;
        this.hackingHeaderLabel.IsVisible = showMetalEnergyKnowledge;
        this.hackingCurrentLabel.IsVisible = showMetalEnergyKnowledge;

        // Alternate-role text is refreshed every frame whichever group is shown; an empty string
        // leaves the label blank.
        this.alternateRoleLabel.SetText( lp.GetResourceWindowAlternateRoleTextOrEmpty() );
        this.experienceImageLabel.IsVisible = showExperience;
        this.experienceHeaderLabel.IsVisible = showExperience;
        this.experienceSecondLineLabel.IsVisible = showExperience;

        this.championHealthHeaderLabel.IsVisible = showExperience;
        this.championHealthSecondLineLabel.IsVisible = showExperience;
        this.championShieldsHeaderLabel.IsVisible = showExperience;
        this.championShieldsSecondLineLabel.IsVisible = showExperience;
        this.championShadowCapacitorHeaderLabel.IsVisible = showExperience;
        this.championShadowCapacitorSecondLineLabel.IsVisible = showExperience;
        #endregion

        #region metal, knowledge, energy
        if ( showMetalEnergyKnowledge )
        {
            #region metal
            // Flow is metal in per event minus the actual metal out, truncated to an int; for
            // example, 120.6 in and 80.2 out gives 40.
            int lastOut = lp.LastActualMetalOutPerEvent.IntValue;
            // A negative LastStoredMetal is replaced with the current stored metal so the header
            // never starts from a negative value.
            if ( lp.LastStoredMetal < 0 )
                lp.LastStoredMetal = lp.StoredMetal;

            int flow = ( lp.MetalInPerEvent - lastOut ).IntValue;

            this.metalHeaderLabel.Buffer.Add( lp.LastStoredMetal.IntValue, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            // Under the alt building colour flag, stored metal below 1,000 turns maroon; 999 is
            // maroon and 1,000 keeps the metal colour.
            if ( lp.LastStoredMetal.IntValue < 1000 &&
                 Circle.UseAltColorForBuilding )
                this.metalHeaderLabel.InnerColor = ColorMath.Maroon;
            else
                this.metalHeaderLabel.InnerColor = ColorMath.MetalInner;
            if ( lp.HasHadResourceEvent )
            {
                #region metal flows
                // Flow display lags by one change of game second. For example, frames in second 10
                // store flow 50 in NextMetalFlow; the first frame of second 11 moves 50 into
                // LastMetalFlow and prints it, then stores that frame's flow as the next value.
                if ( this.LastGameSecondShowedMetalFlows != Game.Instance.GameSecond )
                    this.LastMetalFlow = this.NextMetalFlow;
                this.NextMetalFlow = flow;
                this.metalFlowLabel.Buffer.Add( this.LastMetalFlow ).Add( Language.PerSecond );
                #endregion
            }
            // Unused-metal label is shown only for a positive amount and uses the same maroon rule
            // as the header, which is keyed to stored metal rather than to the unused amount.
            if ( lp.LastUnusedMetal > 0 )
            {
                this.metalUnusedResourcesLabel.IsVisible = true;
                this.metalUnusedResourcesLabel.Buffer.Add( lp.LastUnusedMetal );
                if ( lp.LastStoredMetal.IntValue < 1000 &&
                     Circle.UseAltColorForBuilding )
                    this.metalUnusedResourcesLabel.InnerColor = ColorMath.Maroon;
                else
                    this.metalUnusedResourcesLabel.InnerColor = ColorMath.MetalInner;
            }
            else
            {
                this.metalUnusedResourcesLabel.IsVisible = false;
            }
            // Recorded outside the resource-event check, so the lag above is measured against the
            // last frame that showed the economy group.
            this.LastGameSecondShowedMetalFlows = Game.Instance.GameSecond;
            #endregion

            #region knowledge
            this.knowledgeHeaderLabel.Buffer.Add( lp.StoredKnowledge, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            // Prefix is "+ " when knowledge was exhausted and "+" otherwise, followed by knowledge
            // per event and the per-second suffix.
            if ( lp.HasHadResourceEvent )
                this.knowledgeFlowLabel.Buffer.Add( lp.LastExhaustedKnowledge > 0 ? "+ " : "+").Add(
                    lp.LastKnowledgePerEvent ).Add( Language.PerSecond );
            // Hacking value is rounded to the nearest int, so 12.5 shows as 13 by Unity's
            // rounding, which rounds halves to even, and 13.5 shows as 14.
            int hackingProgress = UnityEngine.Mathf.RoundToInt(HackingLogic.Instance.GetHackingProgressResourceValue(false).ToFloatNonSim());
            this.hackingCurrentLabel.Buffer.Add( hackingProgress, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            if ( lp.LastExhaustedKnowledge > 0 )
            {
                this.knowledgeUnusedCollectorLabel.IsVisible = true;
                this.knowledgeUnusedCollectorLabel.Buffer.Add( lp.LastExhaustedKnowledge );
            }
            else
            {
                this.knowledgeUnusedCollectorLabel.IsVisible = false;
            }
            #endregion

            #region energy
            // Before the first resource event, net energy shows "???" and the warning stays
            // hidden, since no event values exist yet.
            if ( lp.HasHadResourceEvent )
                this.energyNetLabel.Buffer.Add( lp.GetNetEnergyIgnoringBuffer(), ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            else
                this.energyNetLabel.Buffer.Add( "???" );
            if ( lp.HasHadResourceEvent )
            {
                // Starts hidden each frame and is shown only if a check below matches. The checks
                // run in order: below -30,000 gives NegativeEnergy, below 2,000 gives LowEnergy,
                // otherwise IsShortOnEnergy gives InsufEnergy. A net of -500 therefore shows
                // LowEnergy, and -40,000 shows NegativeEnergy.
                this.energyWarningLabel.IsVisible = false;
                if ( lp.GetNetEnergyIgnoringBuffer() < -30000 )
                {
                    this.energyWarningLabel.IsVisible = true;
                    this.energyWarningLabel.Buffer.Add( Language.NegativeEnergy );
                    this.energyWarningLabelMouseoverText = Language.NegativeEnergy_Hover;
                }
                else if ( lp.GetNetEnergyIgnoringBuffer() < 2000 )
                {
                    this.energyWarningLabel.IsVisible = true;
                    this.energyWarningLabel.Buffer.Add( Language.LowEnergy );
                    this.energyWarningLabelMouseoverText = Language.LowEnergy_Hover;
                }
                else if ( lp.IsShortOnEnergy )
                {
                    this.energyWarningLabel.IsVisible = true;
                    this.energyWarningLabel.Buffer.Add( Language.InsufEnergy );
                    this.energyWarningLabelMouseoverText = Language.InsufEnergy_Hover;
                }
                // Warning colour depends on Game.currentEnergyImage: white when it is 0 and red
                // otherwise.
                if ( this.energyWarningLabel.IsVisible )
                    this.energyWarningLabel.InnerColor = Game.currentEnergyImage == 0
                        ? ColorMath.White
                        : ColorMath.Red;
            }
            else
            {
                this.energyWarningLabel.IsVisible = false;
            }
            #endregion
        }
        #endregion

        #region experience, shields, health, shadow capacitor
        if ( showExperience )
        {
            #region experience
            // Header reads the localized level caption and level. When unlock points remain, their
            // count follows in parentheses, so 3 points adds " (3)".
            this.experienceHeaderLabel.Buffer.Add( Language.Current.GetValue( "ChampionLevel" ) ).Add( ' ' );
            this.experienceHeaderLabel.Buffer.Add( lp.ExperienceLevel, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            int unlockPoints = lp.GetAvailableModuleUnlockPoints();
            if ( unlockPoints > 0 )
                this.experienceHeaderLabel.Buffer.Add(" (").Add( unlockPoints ).Add( ')' );

            // Progress within the current level: for 1,250 XP with thresholds 1,000 for the
            // previous level and 2,000 for the next, the line reads "250/1,000".
            this.experienceSecondLineLabel.Buffer.Add( lp.ExperiencePoints - lp.GetNumberOfExperiencePointsRequiredForPreviousLevel(), ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas )
                .Add( "/" )
                .Add( lp.GetNumberOfExperiencePointsRequiredForNextLevel() - lp.GetNumberOfExperiencePointsRequiredForPreviousLevel(), ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            if ( lp.Number != this.PlayerNumberOfLastRecordedXP )
            {
                //we need to reset this to avoid having the indicator flash at the start
                this.PlayerNumberOfLastRecordedXP = lp.Number;
                this.LastRecordedXP = 0;
            }
            else
            {
                //we want to flash the indicator to show that they just got some XP
                if ( lp.ExperiencePoints > this.LastRecordedXP )
                {
                    this.LastRecordedXP = lp.ExperiencePoints;
                    this.NumberOfSecondsLeftToFlashXPIndicator = 3;
                }
            }
            // Flash colour appears only while time remains and the alt building colour flag is
            // set; otherwise the line keeps the normal knowledge colour.
            this.experienceSecondLineLabel.InnerColor = ( this.NumberOfSecondsLeftToFlashXPIndicator > 0 &&
                                                          Circle.UseAltColorForBuilding )
                                                            ? ColorMath.KnowledgeOuter
                                                            : ColorMath.KnowledgeInner;
            #endregion

            #region shields, health, shadow capacitor
            // Only the first hero ship is reported; with none, the champion labels receive no text
            // this frame.
            ForegroundObject first = null;
            if ( lp.HumanHeroShips.Count > 0 )
                first = lp.HumanHeroShips[0];
            if ( first != null )
            {
                this.championHealthHeaderLabel.Buffer.Add( Language.Current.GetValue( "ChampionHealth" ) );
                this.championHealthSecondLineLabel.Buffer.Add( first.GetHealthPercentNonSim() ).Add( '%' );

                this.championShieldsHeaderLabel.Buffer.Add( Language.Current.GetValue( "ChampionShields" ) );
                this.championShieldsSecondLineLabel.Buffer.Add( first.GetShieldPercentNonSim() ).Add( '%' );

                this.championShadowCapacitorHeaderLabel.Buffer.Add( Language.Current.GetValue( "ChampionShadowCapacitor" ) );
                // Shadow capacitor shows stored over maximum, for example "40/100".
                this.championShadowCapacitorSecondLineLabel.Buffer.Add( lp.StoredShadowCapacitor ).Add( '/' ).Add( lp.GetMaxStoredShadowCapacitor() );
            }
            #endregion
        }
        #endregion

        #region ai progress level
        // Fixed player slots 8 and 9, held as aiPlayerOne and aiPlayerTwo. The label shows
        // aiPlayerOne's effective progression level and its tech-level string in parentheses. The
        // second player's string is added after " / " only when their tech levels differ.
        Player aiPlayerOne = Game.Instance.players[8];
        Player aiPlayerTwo = Game.Instance.players[9];

        this.aiProgressCurrentLabel.Buffer.Add(aiPlayerOne.AIProgressionLevelEffective).Add(" (").Add(ForegroundObject.ShipLevelStrings[aiPlayerOne.AITechLevel]);
        if ( aiPlayerOne.AITechLevel != aiPlayerTwo.AITechLevel )
            this.aiProgressCurrentLabel.Buffer.Add(" / ").Add(ForegroundObject.ShipLevelStrings[aiPlayerTwo.AITechLevel]);
        this.aiProgressCurrentLabel.Buffer.Add(')');
        #endregion

        #region combat stuff

        // Planets line shows attacked over total planets, beige when at least one is attacked and
        // light green when none is; the caption takes the same colour.
        Color color;
        if ( Game.Instance.EnemyAttackingPlanetCountSim > 0 )
            color = ColorMath.Beige;
        else
            color = ColorMath.LightGreen;
        this.planetsAttackedCurrentLabel.Buffer.Add( Game.Instance.EnemyAttackingPlanetCountSim ).Add( '/' ).Add( Game.Instance.PlayerTotalPlanetCountSim );
        this.planetsAttackedCurrentLabel.InnerColor = color;
        this.planetsAttackedHeaderLabel.InnerColor = color;

        // Ship count by default; with the strength setting on, strength truncated to an int is
        // used instead. A positive strength below 1, such as 0.4, is raised to 1 so the label
        // still reads as under attack.
        long count = Game.Instance.EnemyAttackingCountSim;
        if ( Game.Instance.GameSettings.ShowStrengthInsteadOfShipCountsInResourceBar )
        {
            count = Game.Instance.EnemyAttackingStrengthSim.IntValue;
            if ( count <= 0 && Game.Instance.EnemyAttackingStrengthSim > 0 ) count = 1;
        }

        // Alert bands: above 1,000 gives the strongest colour, 201 to 1,000 the middle one, 1 to
        // 200 beige, and 0 light green. For example, 250 attackers fall in the middle band, which
        // is salmon under the alt building colour flag and light salmon without it.
        if ( count > 1000 )
            color = Circle.UseAltColorForBuilding ? ColorMath.LightYellow : ColorMath.Salmon;
        else if ( count > 200 )
            color = Circle.UseAltColorForBuilding ? ColorMath.Salmon : ColorMath.LightSalmon;
        else if ( count > 0 )
            color = ColorMath.Beige;
        else
            color = ColorMath.LightGreen;
        if ( Game.Instance.GameSettings.ShowStrengthInsteadOfShipCountsInResourceBar )
            this.attackCurrentLabel.Buffer.Add( Language.StrengthPrefix );
        // Cast to int for the formatted Add; a prefix marks the value as strength when the setting
        // is on.
        this.attackCurrentLabel.Buffer.Add( ( int ) count, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
        this.attackCurrentLabel.InnerColor = color;
        this.attackHeaderLabel.InnerColor = color;


        // Threat value uses the same count-or-strength choice, rounding and colour bands as the
        // attack value above.
        count = Game.Instance.EnemyThreateningCountSim;
        if ( Game.Instance.GameSettings.ShowStrengthInsteadOfShipCountsInResourceBar )
        {
            count = Game.Instance.EnemyThreateningStrengthSim.IntValue;
            if ( count <= 0 && Game.Instance.EnemyThreateningStrengthSim > 0 ) count = 1;
        }
        if ( count > 1000 )
            color = Circle.UseAltColorForBuilding ? ColorMath.LightYellow : ColorMath.Salmon;
        else if ( count > 200 )
            color = Circle.UseAltColorForBuilding ? ColorMath.Salmon : ColorMath.LightSalmon;
        else if ( count > 0 )
            color = ColorMath.Beige;
        else
            color = ColorMath.LightGreen;
        if ( Game.Instance.GameSettings.ShowStrengthInsteadOfShipCountsInResourceBar )
            this.threatCurrentLabel.Buffer.Add( Language.StrengthPrefix );
        this.threatCurrentLabel.Buffer.Add( ( int ) count, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
        this.threatCurrentLabel.InnerColor = color;
        this.threatHeaderLabel.InnerColor = color;

        // Wave readout is shown and coloured by the same bands only while AIMods entry 7 is false;
        // otherwise the value label is hidden, while its caption stays visible.
        if ( !Game.Instance.Options.AIMods[7] )
        {
            this.waveCurrentLabel.IsVisible = true;
            if ( Game.Instance.EnemyWaveCountSim > 1000 )
                color = Circle.UseAltColorForBuilding ? ColorMath.LightYellow : ColorMath.Salmon;
            else if ( Game.Instance.EnemyWaveCountSim > 200 )
                color = Circle.UseAltColorForBuilding ? ColorMath.Salmon : ColorMath.LightSalmon;
            else if ( Game.Instance.EnemyWaveCountSim > 0 )
                color = ColorMath.Beige;
            else
                color = ColorMath.LightGreen;

            this.waveCurrentLabel.Buffer.Add( Game.Instance.EnemyWaveCountSim, ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas );
            this.waveCurrentLabel.InnerColor = color;
            this.waveHeaderLabel.InnerColor = color;
        }
        else
        {
            this.waveCurrentLabel.IsVisible = false;
        }
        #endregion
        return true;
    }


    /// <summary>
    /// Three blank-line-separated sections: game second as hours:minutes:seconds, the local
    /// wall-clock time in short time format, and the real seconds elapsed during the game in the
    /// same format. The static double buffer is emptied into one tooltip line.
    /// </summary>
    private void DisplayTimeTooltip()
    {
        buffer_DisplayTimeTooltip.Add( Language.Current.GetValue( "TimeTooltip_GameSecond" ) )
                .Add( '\n' )
                .Add( Game.Instance.GameSecond, ZenmevelCharacterBufferIntSpecialFormat.Timespan_HH_MM_SS )
                .Add( '\n' );
        buffer_DisplayTimeTooltip.Add( '\n' )
                .Add( Language.Current.GetValue( "TimeTooltip_RealLocalTime" ) )
                .Add( '\n' )
                .Add( System.DateTime.Now.ToString( "t" ) )
                .Add( '\n' );
        buffer_DisplayTimeTooltip.Add('\n')
            .Add(Language.Current.GetValue("TimeTooltip_NonSimRealSecondsElapsedDuringGame"))
                .Add('\n')
                .Add( Game.Instance.NonSimRealSecondsElapsedDuringGame, ZenmevelCharacterBufferIntSpecialFormat.Timespan_HH_MM_SS );
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer_DisplayTimeTooltip.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// Starts with the metal explanation and storage cap, lists scrap gathering on the local
    /// player's planets, then gives a per-player summary of in, out, flow and stored metal.
    /// </summary>
    private void DisplayMetalTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_MetalExp );
        buffer.AppendLine();

        Player lp = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);

        buffer.Append( "\n" );
        buffer.Append( string.Format(Language.Current.GetValue("MetalTooltip_StorageLine"), lp.GetEffectiveResourceCap().ToString("#,##0")) );
        buffer.Append( "\n" );

        // True while the scrap header is still pending; it flips to false when the header is
        // written, and a false value afterwards adds a closing blank line.
        bool showedHeader = true;
        Planet p = null;
        for (int k = 0; k < Game.Instance.planets.Count; k++)
        {
            p = Game.Instance.planets[k];
            if ( p.AvailableSalvage <= 0 ) continue;
            {
                FInt rate = p.GetHumanSalvageRate();
                if ( rate <= Mat.Zero ) continue;
                // Salvage per tick is available salvage times the configured percent, clamped to
                // at least 100 and at most what is left, then split by the human salvage rate. For
                // example, 5,000 salvage with a product of 50 is raised to 100, and a 0.75 rate
                // gives 75 gathered and 25 left.
                int amount = ( p.AvailableSalvage * Configuration.SalvagePercentPerSecond ).IntValue;
                if ( amount < 100 )
                    amount = 100;
                if ( amount > p.AvailableSalvage )
                    amount = p.AvailableSalvage;

                int add = ( amount * rate ).IntValue;
                int left = amount - add;
                if ( p.ControllingPlayer >= 0 &&
                     p.ControllingPlayer < Game.Instance.players.Length )
                    Game.Instance.players[p.ControllingPlayer].WorkingFInt += add;
                // Only planets controlled by the local player get a line, showing name, salvage,
                // rate as a rounded percent, gathered amount and remaining amount.
                if ( p.ControllingPlayer == lp.Number )
                {
                    if ( showedHeader )
                    {
                        showedHeader = false;
                        buffer.Append( "\n" );
                        buffer.Append( Language.Current.GetValue("GatheringScrap_Header") );
                        buffer.Append( "\n" );
                    }
                    buffer.Append(
                        string.Format( Language.Current.GetValue( "GatheringScrap_Line" ),
                            p.Name,
                            p.AvailableSalvage.ToString( "#,##0" ),
                            Math.Round( rate.ToDoubleNonSim() * 100 ).ToString( "0" ),
                            add.ToString( "#,##0" ),
                            left.ToString( "#,##0" ) ) );
                    buffer.Append( "\n" );
                }
            }
        }
        if ( !showedHeader )
            buffer.Append( "\n" );
        // Summary covers players shown with the economy group that have had a resource event; flow
        // here is computed the same way as the header flow, from truncated in and out values.
        bool showedHeader2 = true;
        foreach (Player player in Game.Instance.players)
        {
            if ( !player.GetShouldShowMetalEnergyKnowledgeOnResourceWindow() )
                continue;
            if ( !player.HasHadResourceEvent )
                continue;
            int lastOut = player.LastActualMetalOutPerEvent.IntValue;
            int metalIn = player.MetalInPerEvent.IntValue;
            int flow = metalIn - lastOut;
            if ( showedHeader2 )
            {
                showedHeader2 = false;
                buffer.AppendLine();
                buffer.Append(Language.Current.GetValue("MetalTooltipBottomSummaryHeader"));
            }



            buffer.AppendLine();
            buffer.Append( string.Format( Language.Current.GetValue( "MetalTooltipBottomSummaryLine" ), player.Name, metalIn.ToString( "#,##0" ), lastOut.ToString( "#,##0" ), flow.ToString( "#,##0" ), player.LastStoredMetal.IntValue.ToString( "#,##0" ) ) );
        }
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// One line per player shown with the economy group: stored knowledge, and after a resource
    /// event, the per-second gain plus the exhausted count in parentheses when it is positive.
    /// </summary>
    private void DisplayKnowledgeTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_KnowledgeExp );
        buffer.AppendLine();

        foreach ( Player player in Game.Instance.players )
        {
            if ( !player.GetShouldShowMetalEnergyKnowledgeOnResourceWindow() )
                continue;
            buffer.AppendLine();
            buffer.Append(player.Name)
                .Append(":   ")
                .Append(player.StoredKnowledge.ToString("#,###0"));
            if ( player.HasHadResourceEvent )
            {
                buffer.Append( "     " )
                    .Append( player.LastExhaustedKnowledge > 0 ? "+ " : "  + ")
                    .Append( player.LastKnowledgePerEvent )
                    .Append( Language.PerSecond );
                if ( player.LastExhaustedKnowledge > 0 )
                    buffer.Append( " (" )
                        .Append( player.LastExhaustedKnowledge )
                        .Append( " " )
                        .Append( Language.Exhausted )
                        .Append( ")" );
            }
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// For each economy player, shows net energy with positive minus negative in parentheses. When
    /// the buffer-adjusted net is lower, the difference is shown as retained. For example, net
    /// 5,000 with an adjusted 3,000 reports 2,000.
    /// </summary>
    private void DisplayEnergyTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_EnergyExp );
        buffer.AppendLine();

        foreach ( Player player in Game.Instance.players )
        {
            if ( !player.GetShouldShowMetalEnergyKnowledgeOnResourceWindow() )
                continue;
            buffer.AppendLine();
            buffer.Append( player.Name ).Append( ":  " );
            if ( player.HasHadResourceEvent )
            {
                buffer.Append( player.GetNetEnergyIgnoringBuffer().ToString( "#,###0" ) )
                    .Append( "    (" )
                    .Append( player.PositiveEnergy.ToString( "#,###0" ) )
                    .Append( " - " )
                    .Append( player.NegativeEnergy.ToString( "#,###0" ) )
                    .Append( ")" );
                int empireValue = player.GetNetEnergyIgnoringBuffer();
                int planetValue = player.GetNetEnergyMinusBuffer();
                if ( planetValue < empireValue )
                    buffer.Append( " (" )
                        .Append(
                            string.Format( Language.Current.GetValue( "RetainingForBuffer" ),
                                empireValue - planetValue ) )
                        .Append( ")" );
            }
            else
                buffer.Append( "???" );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }


    /// <summary>
    /// Single localized format string filled with 22 positional values from HackingLogic, numbered
    /// in the trailing comments. Placeholder 4 is formatted with at most three decimals, and 12 and
    /// 13 give the antagonism total and the localized descriptor chosen by its ordinal.
    /// </summary>
    private void DisplayHackingTooltip()
    {
        StringBuilder buffer = new StringBuilder();
        buffer.Append( string.Format( Language.Current.GetValue( "HackingProgressTooltip" ),
            HackingLogic.Instance.GetHackingProgressEarned( false ).ReadableString, //{0}
            HackingLogic.Instance.GetHackingProgressSpentOnShipDesignHacking( false ).ReadableString, //{1}
            HackingLogic.Instance.GetHackingProgressCostOfNextShipDesignHack( false ).ReadableString, //{2}
            HackingLogic.Instance.GetHackingProgressSpentOnKnowledgeHacking( false ).ReadableString, //{3}
            HackingLogic.Instance.GetHackingProgressCostOfNextPointOfKnowledgeHacking( false ).ToDoubleNonSim().ToString( "0.###" ), //{4}
            HackingLogic.Instance.GetHackingProgressSpentOnSuperterminalHacking( false ).ReadableString, //{5}
            HackingLogic.Instance.GetHackingProgressCostOfNextSuperterminalHackTick( false ).ReadableString, //{6}
            HackingLogic.Instance.GetHackingProgressSpentOnFabricatorHacking( false ).ReadableString, //{7}
            HackingLogic.Instance.GetHackingProgressCostOfNextFabricatorHack( false ).ReadableString, //{8}
            HackingLogic.Instance.GetHackingProgressSpentOnAdvancedConstructorHacking( false ).ReadableString, //{9}
            HackingLogic.Instance.GetHackingProgressCostOfNextAdvancedConstructorHack( false ).ReadableString, //{10}
            HackingLogic.Instance.GetHackingProgressResourceValue(false).ReadableString, //{11}

            HackingLogic.Instance.GetTotalHackingAntagonism( false, false ), //{12}
            Language.Current.GetValue("Warn_HackingSuspicionDescriptor_"+HackingLogic.Instance.GetDescriptorOrdinalForHackingAntagonism(false)), //{13}

            HackingLogic.Instance.GetHackingProgressSpentOnDesignCorruption( false ).ReadableString, //{14}
            HackingLogic.Instance.GetHackingProgressCostOfNextDesignCorruption( false ).ReadableString, //{15}
            HackingLogic.Instance.GetHackingProgressSpentOnDesignDownloading( false ).ReadableString, //{16}
            HackingLogic.Instance.GetHackingProgressCostOfNextDesignDownload( false ).ReadableString, //{17}
            HackingLogic.Instance.GetHackingProgressSpentOnUnitSabotage( false ).ReadableString, //{18}
            HackingLogic.Instance.GetHackingProgressCostOfNextUnitSabotage( false ).ReadableString, //{19}
            HackingLogic.Instance.GetHackingProgressSpentOnSensorHacks( false ).ReadableString, //{20}
            HackingLogic.Instance.GetHackingProgressCostOfNextSensorHack( false ).ReadableString //{21}
        ) );
        // Addendum appears only when the hacking resource value is below zero, and it is filled
        // with player slot 8's effective progression level.
        if ( HackingLogic.Instance.GetHackingProgressResourceValue(false) < Mat.Zero )
            buffer.Append(string.Format(Language.Current.GetValue("HackingProgressTooltip_Addendum"), Game.Instance.players[8].AIProgressionLevelEffective));

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// Lists the local player's progression total, reduction, floor and effective value. It then
    /// walks the AI players in array order, printing the tech 2, 3 and 4 thresholds or a note that
    /// they match.
    /// </summary>
    private void DisplayAIProgressTooltip()
    {
        StringBuilder buffer = new StringBuilder();
        Player lp = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        buffer.AppendLine(Language.Header_AIProgressExp);
        buffer.AppendLine();
        buffer.Append(Language.Current.GetValue("AIPTotal"))
            .Append(lp.AIProgressionLevelTotal).AppendLine();
        buffer.Append(Language.Current.GetValue("AIPReduction"))
            .Append(lp.NegativeAIProgressionOffset).AppendLine();
        buffer.Append(Language.Current.GetValue("AIPFloor"))
            .Append(lp.AIProgressionLevelFloor).AppendLine();
        buffer.Append(Language.Current.GetValue("AIPEffective"))
            .Append(lp.AIProgressionLevelEffective).AppendLine();
        buffer.Append(Language.Current.GetValue("AIPExplanation")).AppendLine();
        FInt lastDifficulty = Mat.Zero;
        for(int i = 0; i < Game.Instance.players.Length; i++)
        {
            Player player = Game.Instance.players[i];
            if ( player == null || player.Type != PlayerType.AI )
                continue;
            // Compared only with the AI player just before it in array order. Two AIs with equal
            // difficulty separated by a different one both print full thresholds.
            if ( player.AIDifficulty == lastDifficulty )
            {
                buffer.AppendLine();
                buffer.Append( player.Name ).Append( ' ' ).AppendLine( Language.Current.GetValue( "AIP_HasSameThresholds" ) );
            }
            else
            {
                buffer.AppendLine();
                buffer.Append( player.Name ).Append( ' ' ).AppendLine( Language.Current.GetValue( "AIP_TechThresholds" ) );
                buffer.Append( "2:" ).AppendLine( player.GetAIPThresholdForTechLevel( 2 ).ToString() );
                buffer.Append( "3:" ).AppendLine( player.GetAIPThresholdForTechLevel( 3 ).ToString() );
                buffer.Append( "4:" ).AppendLine( player.GetAIPThresholdForTechLevel( 4 ).ToString() );
            }
            if ( Game.Instance.DebugOutputOn )
            {
                // Debug only: seconds until 180 seconds after AI salvage last rose from zero. If
                // it last rose at second 100 and the game is at second 250, it prints 30; at
                // second 300 it prints -1.
                int nextDelta = player.GameSecondOfLastTimeAISalvageIncreasedFromZero + 180 - Game.Instance.GameSecond;
                if ( nextDelta < 0 ) nextDelta = -1;
                buffer.Append( " debug_AISalvage:" ).Append( player.AISalvage ).Append( ":" ).Append( nextDelta );

                if ( player.CorruptedBonusShipTypes.Count > 0 )
                {
                    buffer.Append( " corrupted_types:" );
                    for ( int i2 = 0; i2 < player.CorruptedBonusShipTypes.Count; i2++ )
                    {
                        if ( i2 > 0 ) buffer.Append( "," );
                        buffer.Append( player.CorruptedBonusShipTypes[i2].ToString() );
                    }
                }
            }
            lastDifficulty = player.AIDifficulty;
        }
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// One line per attacked planet id, indexing planets by that id. A planet is skipped when it
    /// has no orbital command station or when its attacking count is not positive. Each line gives
    /// name, command station short name, count and truncated strength.
    /// </summary>
    private void DisplayPlanetsAttackedTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_AttackedPlanetsExp );
        buffer.AppendLine();
        foreach(int planetID in Game.Instance.EnemyAttackingPlanetIDsNonSim)
        {
            Planet p = Game.Instance.planets[planetID];
            ForegroundObject fo = p.OrbitalCommandStation;
            if ( fo == null )
                continue;

            if ( p.AttackingShipsCountSim <= 0 )
                continue;
            buffer.AppendLine();
            buffer.Append( p.Name ).Append( " (" ).Append( fo.UnitData.Immutable.ShortName ).Append( ") : " ).Append( p.AttackingShipsCountSim ).Append( " (" ).Append(Language.StrengthPrefix).Append(p.AttackingShipsStrengthSim.IntValue).Append( ")" );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// Collects non-obstacle planets with attackers into the shared static list, cleared first so
    /// nothing from an earlier hover remains. The list is sorted by attacking strength, largest
    /// first, and each planet gets a count and strength line under the total ship count.
    /// </summary>
    private void DisplayAttackingUnitsTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_EnemyAttackingExp );
        buffer.AppendLine();
        buffer.Append( Language.Header_EnemyTotalShipsForStrength );
        buffer.Append(Game.Instance.EnemyAttackingCountSim.ToString("#,##0"));
        buffer.AppendLine();

        DisplayThreateningUnitsTooltip_tempList.Clear();
        for ( int k = 0; k < Game.Instance.planets.Count; k++ )
        {
            Planet planet = Game.Instance.planets[k];
            if ( planet.IsObstacle ) continue;
            if ( planet.AttackingShipsCountSim <= 0 )
                continue;
            DisplayThreateningUnitsTooltip_tempList.Add( planet );
        }

        DisplayThreateningUnitsTooltip_tempList.Sort( delegate ( Planet Left, Planet Right )
                                                      {
                                                          return Right.AttackingShipsStrengthSim.CompareTo( Left.AttackingShipsStrengthSim );
                                                      } );

        for ( int k = 0; k < DisplayThreateningUnitsTooltip_tempList.Count; k++ )
        {
            Planet p = DisplayThreateningUnitsTooltip_tempList[k];
            buffer.AppendLine();
            long total = p.AttackingShipsStrengthSim.IntValue;
            buffer.Append( p.Name ).Append( " : " ).Append( p.AttackingShipsCountSim ).Append( " (" ).Append( Language.StrengthPrefix ).Append( total ).Append( ")" );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }


    /// <summary>
    /// Uses the same static list as the attacking tooltip; both clear it before use. Under any fog
    /// of war setting, a planet is left out if humans do not know it or if it was scouted more than
    /// 5 seconds ago, so at second 100 a planet last scouted at 94 is omitted.
    /// </summary>
    private void DisplayThreateningUnitsTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Header_EnemyThreateningExp );
        buffer.AppendLine();
        buffer.Append( Language.Header_EnemyTotalShipsForStrength );
        buffer.Append( Game.Instance.EnemyThreateningCountSim.ToString( "#,##0" ) );
        buffer.AppendLine();

        DisplayThreateningUnitsTooltip_tempList.Clear();
        for ( int k = 0; k < Game.Instance.planets.Count; k++ )
        {
            Planet planet = Game.Instance.planets[k];
            if ( planet.IsObstacle ) continue;
            if ( Game.Instance.Options.FowType != FogOfWarType.None &&
                 ( !planet.KnownToHumans() || Game.Instance.GameSecond - planet.LastScoutedGameSecond > 5 ) ) continue;
            if ( planet.ThreatShipsCountSim <= 0 )
                continue;
            DisplayThreateningUnitsTooltip_tempList.Add( planet );
        }

        DisplayThreateningUnitsTooltip_tempList.Sort( delegate( Planet Left, Planet Right )
                                                      {
                                                          return
                                                              Right.LastThreatShipsStrengthSim.CompareTo(
                                                                  Left.LastThreatShipsStrengthSim );
                                                      } );

        for ( int k = 0; k < DisplayThreateningUnitsTooltip_tempList.Count; k++ )
        {
            Planet p = DisplayThreateningUnitsTooltip_tempList[k];
            buffer.AppendLine();
            long total = p.LastThreatShipsStrengthSim.IntValue;
            // Positive strength that truncates to 0 is shown as 1, matching the rounding used on
            // the bar.
            if ( p.LastThreatShipsStrengthSim > 0 && total <= 0 ) total = 1;
            buffer.Append( p.Name ).Append( " : " ).Append( p.ThreatShipsCountSim ).Append( " (" ).Append( Language.StrengthPrefix ).Append( total ).Append( ")" );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// Fixed explanatory text only; no per-planet data is listed for waves.
    /// </summary>
    private void DisplayWaveUnitsTooltip()
    {
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Header_EnemyWavesExp, TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// One line per human player in the game who receives experience: total XP over the next
    /// level's threshold, the level and the unlock points, as cumulative figures rather than the
    /// within-level figures shown on the bar.
    /// </summary>
    private void DisplayExperienceTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Current.GetValue( "Header_ExperienceExp" ) );
        buffer.AppendLine();

        foreach ( Player player in Game.Instance.players )
        {
            if ( !player.GetIsHumanPlayerInTheGame() ) continue;
            if ( !player.GetShouldReceiveExperiencePoints() )
                continue;
            buffer.AppendLine();
            buffer.Append( player.Name ).Append( ":   " )
                .Append( player.ExperiencePoints.ToString( "#,###0" ) ).Append( '/' )
                .Append( player.GetNumberOfExperiencePointsRequiredForNextLevel().ToString( "#,###0" ) )
                .Append( " (" ).Append( player.ExperienceLevel ).Append( ')' )
                .Append( " (" )
                .Append(
                    string.Format( Language.Current.GetValue( "ExperienceTooltip_UnlockPoints" ),
                        player.GetAvailableModuleUnlockPoints() ) )
                .Append( ')' );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    private void DisplayShadowCapacitorTooltip()
    {
        StringBuilder buffer = new StringBuilder( Language.Current.GetValue( "Header_ShadowCapacitorExp" ) );
        buffer.AppendLine();

        foreach ( Player player in Game.Instance.players )
        {
            if ( !player.GetIsHumanPlayerInTheGame() ) continue;
            if ( !player.GetShouldReceiveExperiencePoints() )
                continue;
            buffer.AppendLine();
            buffer.Append( player.Name ).Append( ":   " )
                .Append( player.StoredShadowCapacitor.ToString( "#,###0" ) ).Append( '/' )
                .Append( player.GetMaxStoredShadowCapacitor().ToString( "#,###0" ) );
        }

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
    }

    /// <summary>
    /// Decrements the XP flash timer by game delta time and clamps it at 0. For example, 3 seconds
    /// with a 0.5 delta reaches 0 after six calls, and a final 0.4 left with a 0.5 delta stops at
    /// 0, not -0.1.
    /// </summary>
    public void UpdateNonSim()
    {
        if ( this.NumberOfSecondsLeftToFlashXPIndicator > 0 )
        {
            this.NumberOfSecondsLeftToFlashXPIndicator -= Game.Instance.GameDeltaTime;
            if ( this.NumberOfSecondsLeftToFlashXPIndicator < 0 )
                this.NumberOfSecondsLeftToFlashXPIndicator = 0;
        }
    }
    #endregion

    #region static stuff

    /// <summary>
    /// Created when the class is first used; the private constructor makes this the only window of
    /// the type.
    /// </summary>
    public static ResourceWindow Instance = new ResourceWindow();

    #region buffers
    /// <summary>
    /// Static so the time tooltip reuses one buffer across hovers instead of allocating a new
    /// builder each time.
    /// </summary>
    private static readonly ZenmevelCharacterDoubleBuffer buffer_DisplayTimeTooltip = new ZenmevelCharacterDoubleBuffer();
    #endregion

    #region containers / tempLists
    /// <summary>
    /// Shared scratch list for the attacking and threatening tooltips; each clears it before
    /// filling, so the two must not be built at the same time.
    /// </summary>
    private static readonly List<Planet> DisplayThreateningUnitsTooltip_tempList = new List<Planet>();
    #endregion

    #endregion

}
