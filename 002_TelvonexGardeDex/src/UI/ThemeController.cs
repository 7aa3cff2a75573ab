/*
 * Chooses colors for the client platform's dark or light theme and applies them to a call window's
 * form, buttons and labels, scaling label fonts by the DPI factor. It also keeps a shared theme
 * object for other controls and flashes the fourth label amber on a timer. The parameterless
 * constructor only computes colors. The full constructor also styles the controls and starts the
 * blink, and only it sets the label that StopBlink and the timer tick use.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Theme = Telvonex.OptimizerCommon.UI.Theme;

namespace Telvonex.GardeDex.UI
{
    internal class ThemeController : IDisposable
    {
        private readonly Label topLabel;
        private readonly DpiController dpiController = new DpiController();
        private readonly Theme telvonexTheme = new Theme();
        private readonly Timer blinkTimer = new Timer();
        /// <summary>
        /// Stay black unless ReInitiateThemeColors sees a Dark or Light theme.
        /// </summary>
        private Color backColor = Color.Black;
        private Color frontColor = Color.Black;
        private Color fontColor = Color.Black;
        private Color listBrightColor = Color.Black;
        private Color listDarkColor = Color.Black;
        private Color notificationColor = Color.Black;
        private bool resized;
        /// <summary>
        /// Counts timer ticks since the last StartBlink; only ticks 0, 2 and 4 show the blink
        /// color.
        /// </summary>
        private int blinkValue;

        public ThemeController()
        {
            ReInitiateThemeColors();
            SetupTheme();
        }

        public ThemeController(
            Form activeForm,
            Button leftButton,
            Button middleButton,
            Button rightButton,
            Button buttonMaximize,
            Button buttonCloseX,
            List<Button> customActionButtons,
            List<Label> labelTexts)
        {
            ReInitiateThemeColors();
            SetupTheme();

            // Requires at least four labels; the fourth is the one that blinks.
            topLabel = labelTexts[3];
            // Ticks every 200 ms, so the three amber flashes take about 1.2 seconds, after which
            // the label stays in the font color while the timer keeps running.
            blinkTimer.Interval = 200;
            blinkTimer.Tick += BlinkForm;
            blinkTimer.Start();

            foreach (var label in labelTexts)
            {
                label.ForeColor = fontColor;
                // Scales from the label's current size, so repeated calls compound: a 9 pt font at
                // factor 1.5 becomes 13.5 pt.
                RescaleLabel(label, GetDpiSettings());
            }

            activeForm.BackColor = backColor;
            activeForm.ForeColor = fontColor;
            leftButton.BackColor = backColor;
            middleButton.BackColor = backColor;
            rightButton.BackColor = backColor;
            // Fore and border colors match the background, so button frames and any text blend in
            // and only the images stand out.
            leftButton.ForeColor = backColor;
            middleButton.ForeColor = backColor;
            rightButton.ForeColor = backColor;
            leftButton.FlatAppearance.BorderColor = backColor;
            middleButton.FlatAppearance.BorderColor = backColor;
            rightButton.FlatAppearance.BorderColor = backColor;
            buttonMaximize.Image = ImageManipulator.Colorize(buttonMaximize.Image, frontColor);
            buttonCloseX.Image = ImageManipulator.Colorize(buttonCloseX.Image, frontColor);

            foreach (var button in customActionButtons)
            {
                button.FlatAppearance.BorderColor = fontColor;
                button.BackColor = TelvonexColors.Blue4;
                button.ForeColor = Color.White;
            }
        }

        public Color DataGridBackground { get; private set; }

        /// <summary>
        /// Also disposes the blinking label that the caller passed in, so that label cannot be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            blinkTimer.Dispose();
            topLabel?.Dispose();
        }

        internal float GetDpiSettings()
        {
            return dpiController.GetDpiSettings();
        }

        internal Theme GetTheme()
        {
            return telvonexTheme;
        }

        internal Color GetTelvonexGreen()
        {
            return Color.FromArgb(141, 198, 63);
        }

        internal Color GetTelvonexRed()
        {
            return Color.FromArgb(237, 26, 59);
        }

        /// <summary>
        /// Returns a new object on each call, with the brighter list color as fore color and the
        /// darker as back color.
        /// </summary>
        internal Theme GetColumnColors()
        {
            return new Theme
            {
                ForeColor = listBrightColor,
                BackColor = listDarkColor,
            };
        }

        internal void StopBlink()
        {
            topLabel.ForeColor = fontColor;
            blinkTimer.Stop();
        }

        internal void StartBlink()
        {
            blinkValue = 0;
            blinkTimer.Start();
        }

        /// <summary>
        /// Flips the flag and returns the new value: true on the first call, false on the second,
        /// and so on.
        /// </summary>
        internal bool Resized()
        {
            resized = !resized;
            return resized;
        }

        /// <summary>
        /// A theme type other than Dark or Light keeps the previous colors and DataGridBackground.
        /// SetupTheme then updates the shared theme object in place, so holders of GetTheme's
        /// result see the new colors.
        /// </summary>
        internal void ReInitiateThemeColors()
        {
            switch (ClientControl.Instance.Theme.ThemeType)
            {
                case ThemeType.Dark:
                    backColor = Color.FromArgb(30, 30, 30);
                    frontColor = Color.FromArgb(255, 255, 255);
                    fontColor = Color.FromArgb(229, 229, 229);
                    notificationColor = Color.FromArgb(60, 60, 60);
                    listBrightColor = Color.FromArgb(43, 43, 43);
                    listDarkColor = Color.FromArgb(34, 34, 34);
                    DataGridBackground = Color.FromArgb(53, 53, 53);
                    break;
                case ThemeType.Light:
                    backColor = Color.FromArgb(229, 229, 229);
                    frontColor = Color.FromArgb(49, 49, 49);
                    fontColor = Color.FromArgb(93, 93, 93);
                    notificationColor = Color.FromArgb(240, 240, 240);
                    listBrightColor = Color.FromArgb(240, 238, 238);
                    listDarkColor = Color.FromArgb(231, 230, 230);
                    DataGridBackground = Color.White;
                    break;
            }

            SetupTheme();
        }

        private void SetupTheme()
        {
            telvonexTheme.BackColor = notificationColor;
            telvonexTheme.ForeColor = fontColor;
            telvonexTheme.BorderColor = backColor;
            telvonexTheme.SelectedForeColor = frontColor;
        }

        private void RescaleLabel(Label label, float size)
        {
            label.Font = new Font(label.Font.FontFamily, label.Font.Size * size);
        }

        /// <summary>
        /// Even ticks below 6 set amber and all other ticks set the font color, so from tick 6 on
        /// the label keeps its normal color.
        /// </summary>
        private void BlinkForm(object sender, EventArgs e)
        {
            if (blinkValue % 2 == 0 && blinkValue < 6)
            {
                topLabel.ForeColor = Color.FromArgb(240, 180, 0);
            }
            else
            {
                topLabel.ForeColor = fontColor;
            }

            blinkValue++;
        }
    }
}
