/*
 * Implements the ribbon callbacks for the judgement bands. Each hide toggle maps to a Band through
 * its control id. Its pressed state lives per window in HiddenRibbonState and is saved per
 * workbook and sheet through _ribbonPersistence. A toggle builds the new set of bands and runs
 * HideBands, or runs ShowAllRows when the set is empty. Only if the command executed does it
 * update the stored state and persistence. Invalidating the controls makes Office call
 * GetHidePressed again, so the buttons show the stored state. RehydrateHiddenBandsForCurrentSheet
 * reapplies the saved bands to the active sheet.
 */
using QuariDor.Commands;
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement;
using QuariDor.Services.Persistence.Ribbon;
using QuariDor.Utils.Extensions;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// QuariDor Excel add-in.
/// Provides a ribbon-driven interface and task pane for evaluating
/// respondent judgement strength and visually hiding rows based on
/// quaridor (Poor, Weak, Good, Great, Empty).
/// </summary>
namespace QuariDor.Ribbon
{
    /// <summary>
    /// VSTO ribbon implementation.
    /// Handles user interaction and delegates logic to handlers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class JudgmentRibbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// These ids are compared against IRibbonControl.Id in TryMapControlIdToBand and
        /// GetButtonImage and passed to InvalidateControl, so they must equal the control ids in
        /// the ribbon markup.
        /// </summary>
        private const string POOR_ID = "HidePoor";
        private const string WEAK_ID = "HideWeak";
        private const string GOOD_ID = "HideGood";
        private const string GREAT_ID = "HideGreat";
        private const string EMPTY_ID = "HideEmpty";
        private const string REFRESH_ID = "RefreshBands";
        private const string SHOW_ALL_ID = "ShowAll";
        private const string REMOVE_ALL_BANDS = "removeAll";

        /// <summary>
        /// This stays null until Office calls OnRibbonLoad. The null-conditional calls make
        /// invalidation do nothing before that.
        /// </summary>
        private Office.IRibbonUI? _ribbon = null;
        /// <summary>
        /// This public field is assigned from outside after construction. ToggleBand and
        /// OnShowAllRowsPanelClicked check it before use. In RehydrateHiddenBandsForCurrentSheet a
        /// null value ends up in the catch.
        /// </summary>
        public IRibbonPersistenceService _ribbonPersistence = null;

        public string GetCustomUI(string ribbonID)
        {
            // Office asks for markup once per ribbon type. Only the workbook ribbon gets the
            // embedded markup; null means no custom UI for any other id.
            return ribbonID == "Microsoft.Excel.Workbook"
                ? Properties.Resources.JudgmentRibbon
                : null;
        }

        #region Ribbon Callbacks
        public void OnRibbonLoad(Office.IRibbonUI ribbonUI)
        {
            _ribbon = ribbonUI;
        }

        public void RefreshRibbon()
        {
            // Invalidate makes Office query every callback of this ribbon again, including
            // GetHidePressed and GetButtonImage.
            _ribbon?.Invalidate();
        }

        #endregion

        public void OnOpenJudgmentPanelClicked(IRibbonControl control)
        {
            RibbonCommands.Instance.OpenJudgementPanel();
        }

        public void OnRefreshBandsPanelClicked(IRibbonControl control)
        {
            RibbonCommands.Instance.RefreshBands();
        }

        public void OnShowRemoveAllBandsButtonClicked(Office.IRibbonControl control)
        {
            RibbonCommands.Instance.DeleteAllJudgementsFromCurrentWorkbookWorksheet();
        }

        public void OnHidePoorRowsToggled(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            ToggleBand(Band.Poor, pressed);
        }

        public void OnHideWeakRowsToggled(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            ToggleBand(Band.Weak, pressed);
        }

        public void OnHideGoodRowsToggled(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            ToggleBand(Band.Good, pressed);
        }

        public void OnHideEmptyRowsToggled(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            ToggleBand(Band.Empty, pressed);
        }

        public void OnHideGreatRowsToggled(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            ToggleBand(Band.Great, pressed);
        }

        /// <summary>
        /// Office calls this to learn each toggle's pressed state. Controls that are not bands, and
        /// any failure such as having no active window, give false.
        /// </summary>
        public bool GetHidePressed(IRibbonControl control)
        {
            Band? band = TryMapControlIdToBand(control.Id);

            if (band == null)
                return false;

            try
            {
                return GlobalUtils
                    .GetWindowContextForCurrentAppWindow()
                    .HiddenRibbonState
                    .IsPressed(band.Value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the hidden bands, but only if ShowAllRows actually executed. Then the window
        /// state, the persisted bands for the sheet captured before the command ran, and the toggle
        /// buttons are all reset. If the license blocks the command, nothing is changed or
        /// invalidated.
        /// </summary>
        public void OnShowAllRowsPanelClicked(Office.IRibbonControl control)
        {
            _ribbonPersistence
                .IfNullThrowArgumentNullException();

            var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
            var capturedWindowContext = windowContext.CaptureFrozenContext();

            var result = RibbonCommands.Instance.ShowAllRows();

            if (result.WasExecuted)
            {
                windowContext.HiddenRibbonState.Clear();

                _ribbonPersistence
                    .ClearHiddenBandsForCurrentWorkbookAndSheet(capturedWindowContext);

                InvalidateHideToggleButtons();
            }
        }


        /// <summary>
        /// Example: with {Poor} hidden, pressing Weak gives {Poor, Weak}, which goes to HideBands
        /// and is stored. Releasing Poor when only Poor is hidden gives an empty set, which runs
        /// ShowAllRows and clears the stored entry. pressed is the state Office reports after the
        /// click.
        /// </summary>
        private void ToggleBand(Band band, bool pressed)
        {
            _ribbonPersistence
                .IfNullThrowArgumentNullException();

            var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
            var capturedWindowContext = windowContext.CaptureFrozenContext();

            var currentPressed = windowContext
                .HiddenRibbonState
                .GetBandsToHide();

            if (pressed)
                currentPressed.Add(band);
            else
                currentPressed.Remove(band);

            CommandExecutionResult hideAction;

            if (currentPressed.Count == 0)
            {
                hideAction = RibbonCommands.Instance.ShowAllRows();
            }
            else
            {
                hideAction = RibbonCommands.Instance.HideBands(currentPressed);
            }

            // When the command did not run, HiddenRibbonState and persistence are left alone.
            // Invalidating makes Office call GetHidePressed again, so the toggle reverts to its
            // stored state.
            if (!hideAction.WasExecuted)
            {
                InvalidateHideToggleButtons();
                return;
            }

            // Only the clicked band's flag is written. The other bands keep their stored state.
            windowContext.HiddenRibbonState.SetPressed(band, pressed);

            if (currentPressed.Count == 0)
            {
                _ribbonPersistence
                    .ClearHiddenBandsForCurrentWorkbookAndSheet(capturedWindowContext);
            }
            else
            {
                _ribbonPersistence
                    .StoreHiddenBandsForCurrentWorkbookAndSheet(
                        capturedWindowContext,
                        currentPressed);
            }

            InvalidateHideToggleButtons();
        }
        /// <summary>
        /// All five hide toggles are invalidated, not just the clicked one, because ShowAllRows and
        /// failed commands can change the state that several buttons display.
        /// </summary>
        private void InvalidateHideToggleButtons()
        {
            _ribbon?.InvalidateControl(EMPTY_ID);
            _ribbon?.InvalidateControl(POOR_ID);
            _ribbon?.InvalidateControl(WEAK_ID);
            _ribbon?.InvalidateControl(GOOD_ID);
            _ribbon?.InvalidateControl(GREAT_ID);
        }
        /// <summary>
        /// This is the reverse of the id constants. Refresh, show-all and other controls map to
        /// null.
        /// </summary>
        private static Band? TryMapControlIdToBand(string controlId)
        {
            switch (controlId)
            {
                case POOR_ID: return Band.Poor;
                case WEAK_ID: return Band.Weak;
                case GOOD_ID: return Band.Good;
                case GREAT_ID: return Band.Great;
                case EMPTY_ID: return Band.Empty;
                default: return null;
            }
        }

        /// <summary>
        /// Every call reads the embedded PNG again and converts it. An id that has no case returns
        /// null.
        /// </summary>
        public stdole.IPictureDisp GetButtonImage(Office.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "OpenJudgmentPanel":
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.bands_32.png"));

                case REFRESH_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.refresh_64.png"));

                case POOR_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.poor_64.png"));

                case WEAK_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.weak_64.png"));

                case EMPTY_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.empty_64.png"));

                case GOOD_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.good_64.png"));

                case GREAT_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.great_64.png"));

                case SHOW_ALL_ID:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.show_all_64.png"));

                case REMOVE_ALL_BANDS:
                    return PictureDispConverter.ToPictureDisp(LoadEmbeddedImage("QuariDor.Resources.RibbonIcons.remove_all_64.png"));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Throws when the manifest name is not embedded in this assembly, so a misspelled resource
        /// name fails loudly here.
        /// </summary>
        private static Image LoadEmbeddedImage(string resourceName)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException("Embedded ribbon image not found: " + resourceName);

                // A decoded image may read its stream later, so a copy that holds its own pixels is
                // returned before the stream is disposed.
                using (var image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }

        /// <summary>
        /// Loads the saved bands for the active workbook and sheet and replaces the window's
        /// HiddenRibbonState with them. An empty set runs ShowAllRows and any other set runs
        /// HideBands; the results are not checked. RefreshRibbon then makes the toggles read the
        /// restored state. The empty catch discards every exception, including one from a null
        /// _ribbonPersistence.
        /// </summary>
        public void RehydrateHiddenBandsForCurrentSheet()
        {
            try
            {
                var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
                var capturedWindowContext = windowContext.CaptureFrozenContext();

                var bandsToHide = _ribbonPersistence.GetHiddenBandsForCurrentWorkbookAndSheet(capturedWindowContext);

                windowContext.HiddenRibbonState.ReplaceWith(bandsToHide);

                if (bandsToHide.Count == 0)
                {
                    RibbonCommands.Instance.ShowAllRows();
                }
                else
                {
                    RibbonCommands.Instance.HideBands(bandsToHide);
                }

                RefreshRibbon();
            }
            catch (Exception)
            {
            }
        }
    }
}
