/*
 * Builds the player window's title and its settings context menu on top of a shared base form. The
 * title is chosen from the app context's launch mode and stored in FormTitle, so the About and
 * troubleshooting dialogs can reuse it. When launched from the site, the menu also gets a
 * languages submenu and an About entry. The languages submenu ticks the saved locale when it is
 * built; picking another item saves that locale and asks for a restart instead of switching at
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvleVio.BaseForms;
using EvleVio.Localization;
using TelraVan;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;


namespace Cyvovel.Player.Gui.Done
{
    public class PlayerFormTemplate : BaseFormTemplate
    {
        private IContainer components;

        public PlayerFormTemplate()
        {
            InitializeComponent();
        }


        #region Form title
        protected override void SetFormTitle()
        {
            try
            {
                // The test-player caption is the default. The outline check may replace it, then
                // the if/else chain below may replace it again, so later matches win. The
                // Sap-player branch keeps the earlier title and adds the category and test name to
                // it.
                string title = string.Format(CyvovelStrings.CYVOVEL_TestPlayer, CorporateFinals.CORPORATE_NAME);

                if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                    title = string.Format(CyvovelStrings.CYVOVEL_OutlinePlayer, CorporateFinals.CORPORATE_NAME);

                if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                    Test test = PlayerAppContext.GetInstance().Test;
                    if (test != null)
                    {
                        string taskCategory = test.TaskCategory;
                        // A null or empty category falls back to the generic test label.
                        if (String.IsNullOrEmpty(taskCategory))
                            taskCategory = CyvovelStrings.Test;
                        // A null name is written back as an empty string into the shared Test
                        // object itself, not only into a local copy.
                        if (test.TestName == null)
                            test.TestName = "";

                        title = string.Format(CyvovelStrings.Title_TCategory_Tid, title, taskCategory, test.TestName);
                    }
                }
                else if (LaunchModeHelper.IsInstantTestMode(PlayerAppContext.GetInstance().LaunchMode))
                    title = string.Format(CyvovelStrings.CYVOVEL_InstantTestRecorder, CorporateFinals.CORPORATE_NAME);
                else if (LaunchModeHelper.IsRecorder(PlayerAppContext.GetInstance().LaunchMode))
                    title = string.Format(CyvovelStrings.CYVOVEL_ScenarioRecorder, CorporateFinals.CORPORATE_NAME);
                else if (LaunchModeHelper.IsSynchronizerMode(PlayerAppContext.GetInstance().LaunchMode))
                    title = string.Format(CyvovelStrings.CYVOVEL_SynchronizerOBJECT, CorporateFinals.CORPORATE_NAME, PlayerNavigator.GetInstance().SynchronizedObjectName);

                // If anything above throws, neither FormTitle nor Text changes and the error is
                // only logged, so the dialogs opened from the menu keep the previous FormTitle.
                FormTitle = title;
                this.Text = title;
            }catch(Exception e)
            {
                logger.ErrorException("error while setting form title", e);
            }
        }
        #endregion

        #region context menu
        protected override void CreateContextMenu()
        {
            // The base class builds settingContextMenu first, so these entries are appended after
            // its items. The troubleshooting entry is added for every launch source.
            base.CreateContextMenu();
            //add languages menu only for site
            if (LaunchByHelper.IsSite(PlayerAppContext.GetInstance().LaunchBy))
            {
                ToolStripMenuItem languageMenu = new ToolStripMenuItem(CyvovelStrings.Languages);
                FillLanguagesMenuStrip(languageMenu);
                settingContextMenu.Items.Add(languageMenu);
            }

            //add about menu only for site
            if (LaunchByHelper.IsSite(PlayerAppContext.GetInstance().LaunchBy))
            {
                ToolStripMenuItem aboutMenu = new ToolStripMenuItem(CyvovelStrings.AboutMenuEntry, null, ShowAboutDialog);
                settingContextMenu.Items.Add(aboutMenu);
            }

            ToolStripMenuItem troubleshootingMenu = new ToolStripMenuItem(CyvovelStrings.TroubleshootingModeEntry, null, ShowTroubleshootingDialog);            
            settingContextMenu.Items.Add(troubleshootingMenu);
        }

        protected override void ShowAboutDialog(object sender, EventArgs e)
        {
            PlayerNavigator.GetInstance().ShowAboutForm(FormTitle);
        }

        protected void ShowTroubleshootingDialog(object sender, EventArgs e)
        {
            PlayerNavigator.GetInstance().ShowTroubleshootingDialog(FormTitle);
        }


        #endregion

        #region Languages
        private void FillLanguagesMenuStrip(ToolStripMenuItem languageMenu)
        {
            //add all languages
            foreach (KeyValuePair<string, SupportedLanguages.SupportedLanguge> language in SupportedLanguages.Languages)
            {
                // The dictionary key becomes the caption. ApplyLocale and MarkCurrentLocale look
                // the language up again by that caption, so captions and keys must stay equal.
                languageMenu.DropDownItems.Add(new ToolStripMenuItem(language.Key, language.Value.Image,
                    new EventHandler(ApplyLocale)));
            }

            MarkCurrentLocale(languageMenu);
        }

        private void ApplyLocale(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            // Clicking the already-ticked language does nothing. Otherwise every tick is cleared,
            // so only the clicked item ends up ticked.
            if (menuItem.Checked) return;
            ClearTickFromLanguageSelection();
            menuItem.Checked = true;

            // The saved value is the entry's LocaleName, not the caption. The message box only
            // informs the user, because the running UI is not re-localised.
            string language = menuItem.Text;
            //save the locale
            SupportedLanguages.SaveLocale(SupportedLanguages.Languages[language].LocaleName);
            //hint only
            MessageBox.Show(
                CyvovelStrings.ThisChangeWillTakeEffectAfterRestartingTheAPP,
                CyvovelStrings.ApplicationRestartRequired,
                MessageBoxButtons.OK
            );
        }

        private void ClearTickFromLanguageSelection()
        {
            // The language submenu is found by its caption, so that caption must stay equal to
            // CyvovelStrings.Languages.
            foreach (object item in settingContextMenu.Items)
            {
                ToolStripMenuItem languages = item as ToolStripMenuItem;
                if (languages.Text != CyvovelStrings.Languages)
                    continue;

                foreach (object language in languages.DropDownItems)
                {
                    (language as ToolStripMenuItem).Checked = false;
                }
            }
        }

        private void MarkCurrentLocale(ToolStripMenuItem languageMenu)
        {
            string currentLocale = SupportedLanguages.ReadCurrentLocale();
            ToolStripMenuItem menuItemToCheck = null;
            // The "(default)" item is kept as a fallback. With no saved locale the search stops
            // there. With a saved locale it keeps scanning for a caption whose LocaleName matches.
            // If no caption matches, "(default)" stays ticked. If no "(default)" item has been
            // reached either, nothing is ticked.
            foreach (ToolStripMenuItem language in languageMenu.DropDownItems)
            {
                if (language.Text.Equals("(default)"))
                {
                    menuItemToCheck = language;
                    if (!string.IsNullOrEmpty(currentLocale))
                        continue;//if there is another non-default language selected use this one
                    break;
                }

                // For example, a saved locale equal to one entry's LocaleName ticks that entry and
                // ends the loop. The comparison is an exact, case-sensitive string match.
                if (language.Text != null && String.Equals(
                        currentLocale,
                        SupportedLanguages.Languages[language.Text].LocaleName
                    )
                )
                {
                    menuItemToCheck = language;
                    break;
                }
            }

            if (menuItemToCheck != null)
                menuItemToCheck.Checked = true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal. The base form is disposed in
            // both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup. TopMost keeps the player window above other non-topmost windows.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            SuspendLayout();
            Name = "PlayerFormTemplate";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
