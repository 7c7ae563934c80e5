/*
 * Builds the judgment pane's controls in code. Each button goes to the ActionPaneController
 * resolved from DIServiceProvider, not from the window context passed in. Apply builds a request
 * from the kind combo box and four text boxes, and Remove needs no input. The licence and P/E
 * buttons await the controller's async calls and write the outcome to text blocks. The window
 * context is used only for its events: a licence register request fills in the trial line and
 * shows the licence section, an applied judgement sets the status line, and becoming visible
 * refreshes the trial line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.CutoffEntry.General;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Domain.PeVolitility;
using QuariDor.Master.Context.Window;
using QuariDor.Services.DI;
using QuariDor.UI.ViewModels.XamlHost;
using QuariDor.Utils;

namespace QuariDor.UI.StandardWidgets.MainPane
{
    /// <summary>
    /// The judgment pane, built in code: it reads the user's input and hands every action to the
    /// ActionPaneController.
    /// </summary>
    public class MainQuariDorPane : UserControl
    {
        /// <summary>
        /// Indexes into the combo box items below, where index 0 is measured performance.
        /// Reordering the items means changing these values too.
        /// </summary>
        private const int FixedRangeKind = 2;
        private const int CostKind = 1;

        private readonly ActionPaneController _controller;
        private readonly ComboBox _requestKind = new ComboBox { ItemsSource = new[] { "Measured performance", "Measured cost", "Fixed range" }, SelectedIndex = 0 };
        private readonly TextBox _great = new TextBox();
        private readonly TextBox _good = new TextBox();
        private readonly TextBox _weak = new TextBox();
        private readonly TextBox _poor = new TextBox();
        /// <summary>
        /// The licence section starts collapsed and is shown only when LicenseRegisterRequested
        /// fires; nothing here collapses it again.
        /// </summary>
        private readonly StackPanel _licenceSection = new StackPanel { Visibility = Visibility.Collapsed };
        private readonly TextBlock _trialText = new TextBlock();
        private readonly TextBox _licenceKey = new TextBox();
        private readonly TextBox _symbol = new TextBox();
        private readonly DatePicker _date = new DatePicker { SelectedDate = DateTime.Today };
        private readonly TextBlock _peResult = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock _status = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public MainQuariDorPane(IWindowContext windowContext)
        {
            // The controller comes from the DI provider, so the pane never holds the window
            // context it acts on; the controller looks up the current window on each action.
            _controller = DIServiceProvider.GetService<ActionPaneController>();

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(_requestKind);
            AddLabelled(panel, "Great (number, or words separated by commas)", _great);
            AddLabelled(panel, "Good", _good);
            AddLabelled(panel, "Weak", _weak);
            AddLabelled(panel, "Poor (fixed range words)", _poor);
            // Exceptions from BuildRequest or the controller are not caught here.
            panel.Children.Add(NewButton("Apply", (sender, e) => ShowResult(_controller.ApplyJudgement(BuildRequest()))));
            panel.Children.Add(NewButton("Remove", (sender, e) => ShowResult(_controller.RemoveJudgements())));

            _licenceSection.Children.Add(_trialText);
            AddLabelled(_licenceSection, "Licence key", _licenceKey);
            // These async lambdas run as async void handlers, and the status text is set only
            // after the awaited call finishes.
            _licenceSection.Children.Add(NewButton("Activate", async (sender, e) =>
            {
                var result = await _controller.ActivateLicense(_licenceKey.Text);
                _status.Text = result.IsSuccess ? "Activated." : result.Message;
            }));
            _licenceSection.Children.Add(NewButton("Buy", async (sender, e) =>
            {
                var result = await _controller.OpenCheckout();
                _status.Text = result.Success ? "Checkout opened in your browser." : result.ErrorMessage;
            }));
            panel.Children.Add(_licenceSection);

            AddLabelled(panel, "Stock symbol", _symbol);
            AddLabelled(panel, "Date", _date);
            // The date is sent as yyyy-MM-dd, or as null when the picker is cleared, and comes
            // before the symbol as GetPeVolitility expects.
            panel.Children.Add(NewButton("Lookup", async (sender, e) =>
                _peResult.Text = Describe(await _controller.GetPeVolitility(_date.SelectedDate?.ToString("yyyy-MM-dd"), _symbol.Text))));
            panel.Children.Add(_peResult);
            panel.Children.Add(_status);
            Content = new ScrollViewer { Content = panel };

            // These handlers are added once and none of them is removed, so they live as long as
            // the window context does.
            windowContext.LicenseRegisterRequested += (sender, e) =>
            {
                _trialText.Text = _controller.GetTrialText();
                _licenceSection.Visibility = Visibility.Visible;
            };
            windowContext.JudgementAppliedToColumns += (sender, e) => _status.Text = "Judgements updated.";
            windowContext.VisibilityChanged += (sender, e) =>
            {
                if (e.IsVisible)
                    _trialText.Text = _controller.GetTrialText();
            };
        }

        /// <summary>
        /// Index 2 builds a fixed range request from the four raw texts, Poor included. Any other
        /// index builds a measured request, Cost for index 1 and Performance otherwise; the Poor
        /// box is ignored in that case.
        /// </summary>
        private IJudgementRequest BuildRequest()
        {
            if (_requestKind.SelectedIndex == FixedRangeKind)
            {
                return new FixedRangeJudgementRequest
                {
                    GreatCutoffEntry = new FixedRangeCutoffEntry(_great.Text, ColorConstants.DEFAULT_COLOR_GREAT),
                    GoodCutoffEntry = new FixedRangeCutoffEntry(_good.Text, ColorConstants.DEFAULT_COLOR_GOOD),
                    WeakCutoffEntry = new FixedRangeCutoffEntry(_weak.Text, ColorConstants.DEFAULT_COLOR_WEAK),
                    PoorCutoffEntry = new FixedRangeCutoffEntry(_poor.Text, ColorConstants.DEFAULT_COLOR_POOR)
                };
            }

            return new MeasuredJudgementRequest(_requestKind.SelectedIndex == CostKind ? JudgementKind.Cost : JudgementKind.Performance)
            {
                GreatCutoffEntry = NumericEntry(_great.Text, ColorConstants.DEFAULT_COLOR_GREAT),
                GoodCutoffEntry = NumericEntry(_good.Text, ColorConstants.DEFAULT_COLOR_GOOD),
                WeakCutoffEntry = NumericEntry(_weak.Text, ColorConstants.DEFAULT_COLOR_WEAK),
                PoorCutoffEntry = new PoorJudgementCutoffEntry(ColorConstants.DEFAULT_COLOR_POOR)
            };
        }

        /// <summary>
        /// A blank or non-numeric box leaves that cutoff out.
        /// </summary>
        private static NumericCutoffEntry? NumericEntry(string text, uint color)
        {
            // For example "12.5" gives an entry with 12.5; text that
            // ValueCoercion.ToNullableDouble cannot turn into a number gives null, and that cutoff
            // property stays null.
            double? value = ValueCoercion.ToNullableDouble(text);
            return value.HasValue ? new NumericCutoffEntry(value.Value, color) : null;
        }

        private void ShowResult(CommandExecutionResult result)
        {
            // A refused command shows the trial text. That text is empty once the copy is
            // activated, so on an activated copy a refused command clears the status line.
            _status.Text = result.WasExecuted ? "Done." : _controller.GetTrialText();
        }

        private static string Describe(PeVolitilityResult result)
        {
            // On failure only the error message is shown.
            if (!result.Success)
                return result.ErrorMessage;

            var pe = result.Data;
            return $"{pe.StockSymbol}: P/E {pe.CurrentPe} (52 weeks {pe.MinPe52Week} to {pe.MaxPe52Week}, percentile {pe.Pe52WeekPercentile})"
                + $"{Environment.NewLine}{pe.CurrentPositionAscii}{Environment.NewLine}{pe.PeBehaviorSignal}: {pe.PeBehaviorInterpretation}";
        }

        private static void AddLabelled(Panel panel, string label, UIElement input)
        {
            panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 6, 0, 0) });
            panel.Children.Add(input);
        }

        /// <summary>
        /// Buttons and labels share a 6-unit top margin, so the controls are evenly spaced in the
        /// panel.
        /// </summary>
        private static Button NewButton(string text, RoutedEventHandler onClick)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 6, 0, 0) };
            button.Click += onClick;
            return button;
        }
    }
}
