/*
 * Builds a scrollable schedule table from column axis items, row axis items and schedule items.
 * GenerateSchedule stores the inputs and shows a spinner. It then builds a GridModel, whose Rows
 * give each row axis item a lane count (MaxOwerlaping) and cells with StartIndex, Length and
 * GridOrder, and lays everything out in one Grid inside CellsScrollView: background cells, data
 * cells, a header strip and a row-label strip. Both strips move their Margin with the scroll
 * offsets through converters, and a separate corner grid sits in GridForClock. Every size comes
 * from computed properties that read isSmallScreen and ScheduleContent.Height, so
 * DecideScheduleSize must run before any layout is built.
 */
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Models.ScheduleTable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Tools;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleTableView : ContentView
   {
        /// <summary>
        /// All colors are read from Application.Current.Resources once, when the view is
        /// constructed; later changes to these resource entries do not reach an existing instance.
        /// </summary>
        private readonly Color dividerColor = (Color)Xamarin.Forms.Application.Current.Resources["SeparatorColor"];
        private readonly Color iconColor = (Color)Xamarin.Forms.Application.Current.Resources["AccentColor"];
        private readonly Color cellColor = (Color)Xamarin.Forms.Application.Current.Resources["SecondaryBackgroundColor"];
        private readonly Color cellTextColor = (Color)Xamarin.Forms.Application.Current.Resources["SecondaryBackgroundTextColor"];
        private readonly Color selectedCellColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryColor"];
        private readonly Color selectedCellTextColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryTextColor"];
        private readonly Color axisCellColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryBackgroundColor"];
        private readonly Color axisCellTextColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryBackgroundTextColor"];
        /// <summary>
        /// PrimaryColor lightened by 0.4 luminosity. It is used both for the background cells of
        /// the selected row and for that row's label.
        /// </summary>
        private readonly Color selectedAxisCellColor = ((Color)Xamarin.Forms.Application.Current.Resources["PrimaryColor"]).AddLuminosity(0.4);
        private readonly Color selectedAxisCellTextColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryBackgroundTextColor"];
        #region BindableProperty

        /// <summary>
        /// Executed after a data cell's tap animation, with the Model of the tapped CellModel as
        /// parameter (the frame's BindingContext).
        /// </summary>
        public static readonly BindableProperty CellCommandProperty =
            BindableProperty.Create(
                nameof(CellCommand),
                typeof(ICommand),
                typeof(ScheduleTableView),
                default(ICommand));

        /// <summary>
        /// Its current value is copied into each row label's TapGestureRecognizer when labels are
        /// built, so a new command only takes effect after the next GenerateSchedule.
        /// </summary>
        public static readonly BindableProperty AxisYCellCommandProperty =
            BindableProperty.Create(
                nameof(AxisYCellCommand),
                typeof(ICommand),
                typeof(ScheduleTableView),
                default(ICommand));

        /// <summary>
        /// Declared without a property-changed callback, so setting it does not redraw. It is
        /// compared by reference to each row axis item only while GenerateSchedule runs.
        /// </summary>
        public static readonly BindableProperty SelectedRowProperty =
            BindableProperty.Create(
                nameof(SelectedRow),
                typeof(IAxisItem),
                typeof(ScheduleTableView));
        #endregion // BindableProperty

        /// <summary>
        /// Set by DecideScheduleSize. It switches the minimum cell height, the default cell width
        /// and the font size between two presets.
        /// </summary>
        private bool isSmallScreen;
        /// <summary>
        /// Rebuilt on every GenerateSchedule call. While it is null, DefaultCellHeight falls back
        /// to MinimumCellHeight.
        /// </summary>
        private GridModel grid;
        /// <summary>
        /// The corner grid last added to GridForClock, kept so the next GenerateSchedule can remove
        /// it before adding a new one.
        /// </summary>
        private Grid clockLayout;
        public ScheduleTableView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both axis lists and the item list must be non-null here, because ToArray is called on
        /// each before the array overload checks anything.
        /// </summary>
        public async Task GenerateSchedule(List<IAxisItem> axisXItems, List<IAxisItem> axisYItems, List<AbsScheduleItem> items)
        {
            await GenerateSchedule(axisXItems.ToArray(), axisYItems.ToArray(), items.ToArray());
        }

        /// <summary>
        /// The axes must not be null, but items may be null or empty. In that case
        /// NoScheduleContent is shown and GridForClock is hidden, while the axes are still laid
        /// out. The steps that follow tear down the old layout, yield once, build the new layout
        /// and then scroll.
        /// </summary>
        public async Task GenerateSchedule(IAxisItem[] axisXItems, IAxisItem[] axisYItems, AbsScheduleItem[] items)
        {
            AxisXItems = axisXItems ?? throw new ArgumentNullException(nameof(axisXItems));
            AxisYItems = axisYItems ?? throw new ArgumentNullException(nameof(axisYItems));
            Items = items;

            // A null result leaves the cells grid's FlowDirection unset and skips the final
            // scroll.
            bool? rtl = LayoutDirectionTool.IsRightToLeftDirection();

            // The old grid's children are cleared and the scroll view gets an empty placeholder,
            // so nothing from the previous schedule stays visible while the new one is built.
            if (CellsScrollView.Content is Grid oldCellsGrid)
            {
                oldCellsGrid.Children.Clear();
                CellsScrollView.Content = new ContentView();
            }

            // The spinner is added before the old corner grid is removed; both sit in
            // GridForClock.
            Grid progress = GenerateProgressIndication();
            GridForClock.Children.Add(progress);
            if (clockLayout != null)
            {
                GridForClock.Children.Remove(clockLayout);
            }

            if (items?.Length > 0)
            {
                GridForClock.IsVisible = true;
                NoScheduleContent.IsVisible = false;
            }
            else
            {
                GridForClock.IsVisible = false;
                NoScheduleContent.IsVisible = true;
            }

            // Yields so the spinner and the visibility changes can render before the long
            // synchronous layout work that follows.
            await Task.Yield();

            // Note the argument order: row axis first, then column axis, then items.
            grid = new GridModel(AxisYItems, AxisXItems, Items);

            ErrorLog.Instance.StartAddRecord(Skeleton.Mobile.Framework.Error.Log.ErrorTypes.Information, "Width: " + Width + ", Height: " + Height, "ScheduleTableView.GenerateSchedule - Begin");

            // Must come before the first size property is read below, because CellWidth, FontSize
            // and MinimumCellHeight all depend on isSmallScreen.
            DecideScheduleSize();

            // If either axis is empty, no table and no corner grid are built, and the scroll view
            // keeps the empty placeholder.
            if (AxisYItems?.Length > 0 && AxisXItems?.Length > 0)
            {
                // The grid's background is the divider color, and the Spacing gaps between rows
                // and columns let it show through as 1-unit divider lines.
                Grid cellsGrid = new Grid
                {
                    RowSpacing = Spacing,
                    ColumnSpacing = Spacing,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = dividerColor,
                };

                if (rtl.HasValue)
                {
                    cellsGrid.FlowDirection = rtl.Value ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }

                // Row 0 and column 0 are reserved for the axes, so data starts at row 1 and column
                // 1.
                cellsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(XAxisThickness, GridUnitType.Absolute) });
                cellsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(YAxisThickness, GridUnitType.Absolute) });

                // The order matters. GenerateScheduleView adds the data rows, GenerateXAxis adds
                // one column per column axis item, and GenerateYAxis comes last. Each strip spans
                // the row and column counts that exist when it is added, and the row-label strip,
                // added last, draws above the header strip.
                GenerateScheduleView(cellsGrid);

                GenerateXAxis(cellsGrid);
                GenerateYAxis(cellsGrid);

                // A zero-size trailing row and column add one more RowSpacing and ColumnSpacing
                // gap after the last data row and column, so a closing divider line shows there as
                // well.
                cellsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                cellsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
                CellsScrollView.Content = cellsGrid;

                // The corner grid goes into GridForClock rather than into the scrolled content, so
                // it does not move with scrolling.
                GenerateClockView();
            }

            if (progress != null)
            {
                GridForClock.Children.Remove(progress);
            }

            // A second yield gives the scroll view a chance to lay out the new content before its
            // ContentSize.Width is read.
            await Task.Yield();

            if (rtl.HasValue && rtl.Value)
            {
                // For right-to-left layouts, scrolls horizontally to the content width, keeping
                // the vertical offset and without animation, so the view opens at the far
                // horizontal end.
                await CellsScrollView.ScrollToAsync(CellsScrollView.ContentSize.Width, CellsScrollView.ScrollY, false);
            }

            ErrorLog.Instance.StartAddRecord(Skeleton.Mobile.Framework.Error.Log.ErrorTypes.Information, "SchedulePage.GenerateSchedule - End");
        }

        /// <summary>
        /// Centers one glyph from the FontAwesomeSolid font resource, at twice the current
        /// FontSize, inside a grid that fills its parent.
        /// </summary>
        private Grid GenerateProgressIndication()
        {
            var progressBar = new Framework.Controls.Forms.Inputs.IconLabel
            {
                Text = "\uF110",
                TextColor = ((Color)Application.Current.Resources["PrimaryColor"]),
                FontFamily = ((string)Application.Current.Resources["FontAwesomeSolid"]),
                FontSize = FontSize * 2,
            };

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Star, Auto, Star in both directions puts the auto-sized middle cell (1,1) in the
            // center.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.Children.Add(progressBar, 1, 1);

            return grid;
        }

        /// <summary>
        /// Each GridModel row takes MaxOwerlaping grid rows starting at `row`, which begins at 1
        /// below the header. For example, rows with 2 and 1 lanes use grid rows 1–2 and 3.
        /// Background cells span all lanes of a row, and each data cell goes into the lane given by
        /// its GridOrder.
        /// </summary>
        private void GenerateScheduleView(Grid cellsGrid)
        {
            int row = 1;
            for (int i = 0; i < grid.Rows.Length; i++)
            {
                // Reference comparison with SelectedRow; only a row that matches marks its
                // background and its current data cells as selected.
                bool isRowSelected = grid.Rows[i].AxisYItem == SelectedRow;
                for (int j = 0; j < grid.Rows[i].MaxOwerlaping; j++)
                {
                    // Date rows flagged IsEmptyLine get 45% of CellHeight for each lane.
                    // GenerateYAxis uses the same factor so the row labels stay aligned.
                    if (grid.Rows[i].AxisYItem is DateAxisItem dateAxisItem && dateAxisItem.IsEmptyLine)
                    {
                        cellsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(CellHeight * 0.45, GridUnitType.Absolute) });
                    }
                    else
                    {
                        cellsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(CellHeight, GridUnitType.Absolute) });
                    }
                }

                // One background cell per column, shifted by one for the row-label column and
                // spanning every lane of the row.
                for (int j = 0; j < AxisXItems.Length; j++)
                {
                    View view = GenerateBackgroundCell(isRowSelected);
                    cellsGrid.Children.Add(view);
                    Grid.SetColumn(view, j + 1);
                    Grid.SetRow(view, row);
                    Grid.SetRowSpan(view, grid.Rows[i].MaxOwerlaping);
                }

                if (grid.Rows[i].Cells?.Length > 0)
                {
                    for (int j = 0; j < AxisXItems.Length; j++)
                    {
                        // Cells are grouped by start column by scanning the whole cell list once
                        // per column. A cell whose StartIndex lies outside 0 to AxisXItems.Length
                        // − 1 is never placed.
                        CellModel[] cells = grid.Rows[i].Cells.Where(x => x.StartIndex == j).ToArray();
                        if (cells?.Length > 0)
                        {
                            for (int k = 0; k < cells.Length; k++)
                            {
                                // Only the time of day is compared with now, inclusive at both
                                // ends. For example, a 09:00–10:30 item at 10:00 counts as
                                // current. An item whose end time of day is earlier than its start
                                // never counts.
                                bool isTimeElapsed = false;
                                if (isRowSelected)
                                {
                                    TimeSpan currentTime = DateTime.Now.TimeOfDay;
                                    isTimeElapsed = cells[k].Model.StartTime.TimeOfDay <= currentTime && currentTime <= cells[k].Model.EndTime.TimeOfDay;
                                }

                                View view = GenerateCell(cells[k], isRowSelected && isTimeElapsed);
                                cellsGrid.Children.Add(view);
                                // Placed by start column + 1 and spans Length columns. The lane
                                // offset GridOrder picks the grid row within this model row.
                                Grid.SetColumn(view, cells[k].StartIndex + 1);
                                Grid.SetColumnSpan(view, cells[k].Length);
                                Grid.SetRow(view, row + cells[k].GridOrder);
                            }
                        }
                    }
                }

                // Advances past this row's lanes. Row and column spacing are handled by the Grid
                // itself.
                row += grid.Rows[i].MaxOwerlaping;
            }
        }

        /// <summary>
        /// Builds the header strip and also adds the cells grid's data columns, one CellWidth
        /// column per column axis item. The strip has a YAxisThickness corner column, then
        /// alternating Spacing and CellWidth columns. For 3 items that gives Y, S, C, S, C, S, C,
        /// S, with labels in columns 2, 4 and 6.
        /// </summary>
        private View GenerateXAxis(Grid cellsGrid)
        {
            // Starts at 2 because column 0 is the corner and column 1 is the first divider.
            int column = 2;
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = XAxisThickness,
                BindingContext = CellsScrollView,
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(XAxisThickness, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(YAxisThickness, GridUnitType.Absolute) });

            BoxView divider = new BoxView
            {
                HeightRequest = Spacing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Spacing, GridUnitType.Absolute) });
            grid.Children.Add(divider, 1, 0);

            for (int i = 0; i < AxisXItems.Length; i++)
            {
                View label = GenerateXAxisView(AxisXItems[i]);
                cellsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CellWidth, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CellWidth, GridUnitType.Absolute) });
                grid.Children.Add(label, column, 0);
                column++;

                divider = new BoxView
                {
                    HeightRequest = Spacing,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = dividerColor,
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Spacing, GridUnitType.Absolute) });
                grid.Children.Add(divider, column, 0);
                column++;
            }

            divider = new BoxView
            {
                WidthRequest = Spacing,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };
            // Adds a Spacing-high row below the labels; the divider spans it from column 1 to the
            // last column, giving a line under the header.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Spacing, GridUnitType.Absolute) });
            grid.Children.Add(divider, 1, grid.ColumnDefinitions.Count, 1, grid.RowDefinitions.Count);

            // The strip's Margin is recomputed from CellsScrollView.ScrollY through
            // DoubleToTopMarginConverter on each change, so its position follows vertical
            // scrolling.
            grid.SetBinding(View.MarginProperty, "ScrollY", converter: new Converters.DoubleToTopMarginConverter());

            // Spans all rows and columns defined so far. StartAndExpand and its HeightRequest keep
            // it at the top at XAxisThickness height.
            cellsGrid.Children.Add(grid, 0, cellsGrid.ColumnDefinitions.Count, 0, cellsGrid.RowDefinitions.Count);

            return grid;
        }

        /// <summary>
        /// One header label cell, CellWidth by CellHeight, showing the axis item's ToString text
        /// centered.
        /// </summary>
        private View GenerateXAxisView(IAxisItem period)
        {
            var frame = new Frame
            {
                WidthRequest = CellWidth,
                HeightRequest = CellHeight,
                BackgroundColor = axisCellColor,
                CornerRadius = 0,
                Padding = 0,
                HasShadow = false,
            };

            var label = new Label
            {
                Text = period.ToString(),
                FontSize = FontSize,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = axisCellTextColor,
            };

            frame.Content = label;
            return frame;
        }

        /// <summary>
        /// Builds the row-label strip. Row 0 holds an axis-colored block under the corner and row 1
        /// a divider; then each row axis item adds a label row and a Spacing divider row. Labels
        /// start at row 2 and use every other row after that.
        /// </summary>
        private View GenerateYAxis(Grid cellsGrid)
        {
            int row = 2;
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                WidthRequest = YAxisThickness,
                BindingContext = CellsScrollView,
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(XAxisThickness, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(YAxisThickness, GridUnitType.Absolute) });

            ContentView clock = new ContentView
            {
                BackgroundColor = axisCellColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            grid.Children.Add(clock, 0, 0);

            BoxView divider = new BoxView
            {
                HeightRequest = Spacing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Spacing, GridUnitType.Absolute) });
            grid.Children.Add(divider, 0, 1);

            for (int i = 0; i < AxisYItems.Length; i++)
            {
                bool isSelected = AxisYItems[i] == SelectedRow;
                View view = GenerateYAxisView(AxisYItems[i], isSelected);

                // Label row heights must equal the height of the matching lanes in the cells grid.
                // That is n × CellHeight + (n − 1) × Spacing: for example, 3 lanes at CellHeight
                // 45 and Spacing 1 give 137. IsEmptyLine rows use 0.45 × CellHeight, which matches
                // a single lane only.
                if (AxisYItems[i] is DateAxisItem dateAxisItem && dateAxisItem.IsEmptyLine)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(CellHeight * 0.45, GridUnitType.Absolute) });
                }
                else
                {
                    // Reads this.grid.Rows by the same index as AxisYItems, so it relies on
                    // GridModel keeping one row per row axis item in the same order.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(this.grid.Rows[i].MaxOwerlaping > 0 ? this.grid.Rows[i].MaxOwerlaping * CellHeight + (this.grid.Rows[i].MaxOwerlaping - 1) * Spacing : CellHeight, GridUnitType.Absolute) });
                }
                grid.Children.Add(view, 0, row);
                row++;

                divider = new BoxView
                {
                    HeightRequest = Spacing,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = dividerColor,
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Spacing, GridUnitType.Absolute) });
                grid.Children.Add(divider, 0, row);
                row++;
            }

            divider = new BoxView
            {
                WidthRequest = Spacing,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };
            // A Spacing-wide column on the right; the divider spans it from row 1 down, giving a
            // vertical line beside the labels.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Spacing, GridUnitType.Absolute) });
            grid.Children.Add(divider, 1, grid.ColumnDefinitions.Count, 1, grid.RowDefinitions.Count);

            // Margin follows CellsScrollView.ScrollX through DoubleToLeftMarginConverter, which
            // also receives the scroll view itself.
            grid.SetBinding(View.MarginProperty, "ScrollX", converter: new Converters.DoubleToLeftMarginConverter(CellsScrollView));

            // Added last, so it draws above the header strip where the two overlap.
            cellsGrid.Children.Add(grid, 0, cellsGrid.ColumnDefinitions.Count, 0, cellsGrid.RowDefinitions.Count);

            return grid;
        }

        /// <summary>
        /// A row label cell, with the selected colors when isSelected. IsEmptyLine date items show
        /// "-" instead of their ToString text, and the text is limited to two lines.
        /// </summary>
        private View GenerateYAxisView(IAxisItem axisItem, bool isSelected)
        {
            var frame = new Frame
            {
                WidthRequest = YAxisThickness,
                HeightRequest = CellHeight,
                BackgroundColor = isSelected ? selectedAxisCellColor : axisCellColor,
                CornerRadius = 0,
                Padding = 0,
                HasShadow = false,
            };


            var label = new LinesLabel
            {
                Text = axisItem is DateAxisItem dateAxisItem && dateAxisItem.IsEmptyLine ? "-" : axisItem.ToString(),
                FontSize = FontSize,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = YAxisThickness,
                TextColor = isSelected ? selectedAxisCellTextColor : axisCellTextColor,
                Lines = 2,
                MaxLines = 2,
            };
            
            frame.Content = label;

            // The command is copied by value, not bound, and receives the axis item when the label
            // is tapped.
            frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = AxisYCellCommand, CommandParameter = axisItem });
            return frame;
        }

        /// <summary>
        /// Builds the fixed corner grid, YAxisThickness + Spacing wide and XAxisThickness + Spacing
        /// high. It holds a framed icon in cell (0,0), a bottom divider and a right divider, so it
        /// matches the corner of the scrolled axis strips. The grid is stored in clockLayout so the
        /// next GenerateSchedule can remove it.
        /// </summary>
        private void GenerateClockView()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                WidthRequest = YAxisThickness + Spacing,
                HeightRequest = XAxisThickness + Spacing,
                MinimumHeightRequest = 1,
                MinimumWidthRequest = 1,
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = XAxisThickness });
            grid.RowDefinitions.Add(new RowDefinition { Height = Spacing });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = YAxisThickness });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = Spacing });

            var frame = new Frame();

            var clockLabel = new Framework.Controls.Forms.Inputs.IconLabel
            {
                Text = "\uF017",
                FontFamily = ((string)Application.Current.Resources["FontAwesomeSolid"]),
                FontSize = FontSize,
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = axisCellTextColor,
                HeightRequest = XAxisThickness,
                WidthRequest = YAxisThickness,
            };

            frame.Content = clockLabel;

            frame.WidthRequest = YAxisThickness;
            frame.HeightRequest = XAxisThickness;

            frame.VerticalOptions = LayoutOptions.Start;
            frame.HorizontalOptions = LayoutOptions.Start;

            frame.BackgroundColor = axisCellColor;
            frame.CornerRadius = 0;
            frame.Padding = 0;
            frame.Margin = 0;
            frame.HasShadow = false;

            grid.Children.Add(frame, 0, 0);

            var divider = new BoxView
            {
                HeightRequest = Spacing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };

            // Spans columns 0 to 2 in row 1, forming the bottom divider under the icon.
            grid.Children.Add(divider, 0, grid.ColumnDefinitions.Count, 1, grid.RowDefinitions.Count);

            divider = new BoxView
            {
                WidthRequest = Spacing,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dividerColor,
            };

            // Spans rows 0 to 2 in column 1, forming the right divider beside the icon.
            grid.Children.Add(divider, 1, grid.ColumnDefinitions.Count, 0, grid.RowDefinitions.Count);

            clockLayout = grid;

            GridForClock.Children.Add(grid);
        }

        /// <summary>
        /// The background for one column of one model row. It uses the axis colors, and the lighter
        /// selected axis color when the row is selected.
        /// </summary>
        private View GenerateBackgroundCell(bool isSelected)
        {
            ContentView view = new ContentView
            {
                Padding = 0,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                IsClippedToBounds = true,
                HeightRequest = CellHeight,
                WidthRequest = CellWidth,
                BackgroundColor = isSelected ? selectedAxisCellColor : axisCellColor,
            };

            return view;
        }

        /// <summary>
        /// Builds the rounded frame for one schedule item. The frame is widened to at least
        /// MinimumDataCellWidth, and the name and description text is dropped when a cell with an
        /// icon is too narrow. Returns null for a null model.
        /// </summary>
        private View GenerateCell(CellModel cellModel, bool isSelected)
        {
            if (cellModel == null)
            {
                return null;
            }

            // LeftMargin and RightMargin are fractions of a column. For example, with CellWidth
            // 94, Length 1, LeftMargin 0.5 and RightMargin 0.25, the visible width is 94 − 47 −
            // 23.5 = 23.5.
            double visibleWidth = cellModel.Length * DataCellWidth - (DataCellWidth * cellModel.LeftMargin + DataCellWidth * cellModel.RightMargin);
            // A positive difference is how much the frame must widen to reach the minimum. With
            // DataCellHeight 41 and visible width 23.5, the difference is 17.5.
            double difference = MinimumDataCellWidth - visibleWidth;

            var frame = new Frame
            {
                Padding = 0,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                IsClippedToBounds = true,
                HeightRequest = DataCellHeight,
                WidthRequest = DataCellWidth,
                CornerRadius = CellCornerRadius,
                HasShadow = false,
                BackgroundColor = isSelected ? selectedCellColor : cellColor,
                BindingContext = cellModel.Model,
            };

            // An event handler is used rather than a command so that the scale animation in
            // ScheduleCell_Tapped runs before CellCommand executes.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ScheduleCell_Tapped;

            frame.GestureRecognizers.Add(tapGestureRecognizer);

            // The horizontal margin equal to the corner radius keeps content clear of the rounded
            // corners.
            Grid grid = new Grid
            {
                Padding = 0,
                Margin = new Thickness(CellCornerRadius, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                BindingContext = cellModel,
            };

            // Two equal rows: name on top, description below. The icon and color tags span both
            // rows.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            int column = 0;

            if (cellModel.Model.Icon != null)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                var icon = new Framework.Controls.Forms.Inputs.IconLabel
                {
                    Text = cellModel.Model.Icon,
                    FontFamily = ((string)Application.Current.Resources["FontAwesomeSolid"]),
                    FontSize = FontSize,
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = iconColor,
                };

                grid.Children.Add(icon);
                Grid.SetRow(icon, 0);
                Grid.SetRowSpan(icon, 2);
                Grid.SetColumn(icon, column);
                column++;
            }

            // Color tags stack vertically, inset by a fifth of DataCellHeight top and bottom and
            // sharing the remaining height. With DataCellHeight 41 and 2 tags, each is (41 − 16.4)
            // / 2 = 12.3 high. An empty array adds the column with no tags.
            if (cellModel.Model.ColorTags != null)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                var colorTags = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, DataCellHeight / 5),
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                };

                foreach (var color in cellModel.Model.ColorTags)
                {
                    colorTags.Children.Add(new BoxView
                    {
                        WidthRequest = ColorTagSize,
                        HeightRequest = (DataCellHeight - DataCellHeight / 5 * 2) / cellModel.Model.ColorTags.Length,
                        BackgroundColor = color,
                    });
                }

                grid.Children.Add(colorTags);
                Grid.SetRow(colorTags, 0);
                Grid.SetRowSpan(colorTags, 2);
                Grid.SetColumn(colorTags, column);
                column++;
            }

            // Text is shown when the cell has no icon, or when its visible width is at least twice
            // MinimumDataCellWidth. With DataCellHeight 41, a full 94-unit column qualifies but a
            // half column of 47 does not, leaving only the icon.
            if (difference <= -MinimumDataCellWidth || cellModel.Model.Icon == null)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var nameLabel = new Label
                {
                    Text = cellModel.Model.DisplayName,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = FontSize,
                    TextColor = isSelected ? selectedCellTextColor : cellTextColor,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                grid.Children.Add(nameLabel);
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, column);

                var descriptionLabel = new Label
                {
                    Text = cellModel.Model.Description,
                    FontSize = FontSize,
                    TextColor = isSelected ? selectedCellTextColor : cellTextColor,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                grid.Children.Add(descriptionLabel);
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, column);
                column++;
            }

            double leftMargin = 0;
            double rightMargin = 0;
            // The widening is split evenly between the two sides. In the example above, each side
            // shrinks by 8.75.
            if (difference > 0)
            {
                leftMargin = rightMargin = difference / 2;
            }
            // Vertical margins are CellMargin on both sides. Horizontal margins are the fractional
            // column margins minus the widening. In the example this gives 38.25 and 14.75,
            // leaving 41 visible. A margin can go negative, letting the frame reach past its
            // columns.
            frame.Margin = new Thickness(DataCellWidth * cellModel.LeftMargin - leftMargin, CellMargin, DataCellWidth * cellModel.RightMargin - rightMargin, CellMargin);

            frame.Content = grid;
            return frame;
        }
        /// <summary>
        /// The screen counts as small whenever DisplayHeightDp is below 540, whatever the width.
        /// For example, 800×480 is small, while 480×800 is not.
        /// </summary>
        private void DecideScheduleSize()
        {
            int displayWidth = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayWidthDp;
            int displayHeight = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayHeightDp;

            if (displayWidth < 540 && displayHeight < 540)
            {
                isSmallScreen = true;
                return;
            }
            if (displayHeight < 540)
            {
                isSmallScreen = true;
                return;
            }
            isSmallScreen = false;
        }

        /// <summary>
        /// Scales the tapped frame to 0.9 around a point just off its center, holds for 100 ms,
        /// restores it, then runs CellCommand with the frame's BindingContext. The handler is only
        /// attached to data cell frames.
        /// </summary>
        private async void ScheduleCell_Tapped(object sender, EventArgs e)
        {
            var frame = sender as Frame;

            frame.AnchorX = 0.48d;
            frame.AnchorY = 0.48d;
            await frame.ScaleTo(0.9, 50, Easing.Linear);
            await Task.Delay(100);
            await frame.ScaleTo(1.0, 50, Easing.Linear);

            CellCommand?.Execute((sender as View).BindingContext);
        }

        #region Properties
        /// <summary>
        /// The gap width between grid cells and the thickness of every divider.
        /// </summary>
        public double Spacing
        {
            get => 1;
        }

        public double MinimumCellHeight
        {
            get => isSmallScreen ? 35 : 45;
        }

        /// <summary>
        /// The number of data rows DefaultCellHeight tries to fit on screen, plus one header row.
        /// </summary>
        public int DataLines
        {
            get => 11;
        }

        public double DefaultCellHeight
        {
            get
            {
                if (grid != null)
                {
                    // Divides ScheduleContent's height among DataLines + 1 rows after DataLines +
                    // 2 gaps. For example, 600 gives (600 − 13) / 12 ≈ 48.9. A height of 500, or
                    // an unmeasured height, falls back to MinimumCellHeight.
                    double height = (ScheduleContent.Height - (DataLines + 2) * Spacing) / (DataLines + 1);

                    if (height > MinimumCellHeight)
                    {
                        return height;
                    }
                    return MinimumCellHeight;
                }

                return MinimumCellHeight;
            }
        }

        public double DefaultCellWidth
        {
            get => isSmallScreen ? 80 : 94;
        }

        /// <summary>
        /// Recomputed on each read, so it reflects ScheduleContent.Height at the moment a layout
        /// step asks for it.
        /// </summary>
        public double CellHeight
        {
            get => DefaultCellHeight;
        }

        public double CellWidth
        {
            get => DefaultCellWidth;
        }

        /// <summary>
        /// Leaves a CellMargin above and below each data cell: for example, 45 − 4 = 41.
        /// </summary>
        public double DataCellHeight
        {
            get => CellHeight - 2 * CellMargin;
        }

        public double DataCellWidth
        {
            get => CellWidth;
        }

        /// <summary>
        /// Widened data cells are at least as wide as they are tall.
        /// </summary>
        public double MinimumDataCellWidth
        {
            get => DataCellHeight;
        }

        public double CellMargin
        {
            get => 2;
        }

        public double ColorTagSize
        {
            get => isSmallScreen ? 5 : 5;
        }

        /// <summary>
        /// Set NarrowXAxis before GenerateSchedule. The label column is then CellHeight wide;
        /// otherwise it takes DefaultCellWidth.
        /// </summary>
        public double YAxisThickness
        {
            get => NarrowXAxis ? CellHeight : DefaultCellWidth;
        }

        public double XAxisThickness
        {
            get => DefaultCellHeight;
        }

        public double FontSize
        {
            get => isSmallScreen ? 11 : 14;
        }

        /// <summary>
        /// A quarter of the data cell height: for example, 41 gives 10.25.
        /// </summary>
        public float CellCornerRadius
        {
            get => (float)(DataCellHeight) / 4;
        }

        /// <summary>
        /// Set by GenerateSchedule; only the axis arrays are checked for null.
        /// </summary>
        public AbsScheduleItem[] Items { get; private set; }

        public IAxisItem[] AxisYItems { get; private set; }

        public IAxisItem[] AxisXItems { get; private set; }

        public ICommand CellCommand
        {
            get => (ICommand)GetValue(CellCommandProperty);
            set => SetValue(CellCommandProperty, value);
        }

        public ICommand AxisYCellCommand
        {
            get => (ICommand)GetValue(AxisYCellCommandProperty);
            set => SetValue(AxisYCellCommandProperty, value);
        }

        public IAxisItem SelectedRow
        {
            get => (IAxisItem)GetValue(SelectedRowProperty); 
            set => SetValue(SelectedRowProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable; changing it only affects the next GenerateSchedule.
        /// </summary>
        public bool NarrowXAxis { get; set; }

        /// <summary>
        /// Exposes the inner scroll view, for example so its scroll position can be read or
        /// changed.
        /// </summary>
        public ScrollView ScrollView => CellsScrollView;
        #endregion
    }
}
