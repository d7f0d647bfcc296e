namespace WelsaLix
{
    using CommClass;
    using DisplayClass;
    using RegClass;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class GenericWin : Window
    {
        public void QueryResSettings(string module)
        {
            string str;
            string str2;
            string str3;
            int num = 0;
            this.dmCmd = new displayMethods();
            GenericWin win = new GenericWin();
            this.wrCommand = new procCommands();
            this.rrMethod = new registryCall();
            if (globalVar.iInterfaceBus > 0)
            {
                if (globalVar.iModelSeries == 4)
                {
                    this.wrCommand.WriteData(0, "CHAN " + module + "\n");
                    str = this.wrCommand.QueryData(0, "CHAN?\n");
                }
                else
                {
                    str = "1";
                }
            }
            else
            {
                str = module;
            }
            this.rrMethod.getRegResolution(str);
            str2 = str.Replace("A", "").Replace("B", "");
            num = int.Parse(str2);
            win.AllowsTransparency = true;
            win.WindowStyle = WindowStyle.None;
            win.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ResizeMode = ResizeMode.NoResize;
            win.Width = 229.0;
            win.Height = 235.0;
            win.MouseLeftButtonDown += new MouseButtonEventHandler(win.ConfigWinMove);
            Label label = new Label();
            label.Name = "GenericWinTitle";
            if (globalVar.iModelSeries == 4)
            {
                label.Content = "Inc/Dec Resolution - Module " + module;
            }
            else
            {
                label.Content = "Inc/Dec Resolution";
            }
            label.HorizontalAlignment = HorizontalAlignment.Left;
            label.VerticalAlignment = VerticalAlignment.Top;
            label.HorizontalContentAlignment = HorizontalAlignment.Left;
            label.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            label.Width = 235.0;
            label.Height = 28.0;
            label.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            label.FontWeight = FontWeights.Bold;
            System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            rectangle.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b2b2af"));
            rectangle.Margin = new Thickness(0.0, 33.0, 0.0, 0.0);
            rectangle.StrokeThickness = 10.0;
            rectangle.HorizontalAlignment = HorizontalAlignment.Center;
            rectangle.VerticalAlignment = VerticalAlignment.Top;
            rectangle.RadiusX = 5.0;
            rectangle.RadiusY = 5.0;
            rectangle.Height = 196.0;
            rectangle.Width = 219.0;
            Label label2 = new Label();
            label2.Content = "CC Mode (A)";
            label2.HorizontalAlignment = HorizontalAlignment.Left;
            label2.VerticalAlignment = VerticalAlignment.Top;
            label2.VerticalContentAlignment = VerticalAlignment.Center;
            label2.Margin = new Thickness(8.0, 40.0, 0.0, 0.0);
            label2.Width = 110.0;
            label2.Height = 28.0;
            label2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            label2.FontWeight = FontWeights.Bold;
            TextBox box = new TextBox();
            box.Name = "xTxtCCmode" + module;
            box.HorizontalAlignment = HorizontalAlignment.Left;
            box.VerticalAlignment = VerticalAlignment.Top;
            box.HorizontalContentAlignment = HorizontalAlignment.Center;
            box.VerticalContentAlignment = VerticalAlignment.Center;
            box.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            box.Width = 95.0;
            box.Height = 30.0;
            box.TextWrapping = TextWrapping.NoWrap;
            this.dmCmd.QueryNumberFormat(globalVar.dCCresolution[num].ToString(), out str3);
            box.Text = globalVar.dCCresolution[num].ToString(str3);
            box.FontFamily = new FontFamily("Arial");
            box.FontSize = 20.0;
            box.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
            box.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            box.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box.PreviewKeyDown += new KeyEventHandler(win.TextBoxEnterPressed_PreviewKeyDown);
            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            border.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
            border.CornerRadius = new CornerRadius(5.0);
            border.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border.SnapsToDevicePixels = true;
            border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border.Margin = new Thickness(101.0, 38.0, 0.0, 0.0);
            border.Width = 95.0;
            border.Height = 33.0;
            border.VerticalAlignment = VerticalAlignment.Top;
            border.HorizontalAlignment = HorizontalAlignment.Center;
            border.Child = box;
            Label label3 = new Label();
            label3.Content = "CR Mode (Ohms)";
            label3.HorizontalAlignment = HorizontalAlignment.Left;
            label3.VerticalAlignment = VerticalAlignment.Top;
            label3.VerticalContentAlignment = VerticalAlignment.Center;
            label3.Margin = new Thickness(8.0, 75.0, 0.0, 0.0);
            label3.Width = 110.0;
            label3.Height = 28.0;
            label3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            label3.FontWeight = FontWeights.Bold;
            TextBox box2 = new TextBox();
            box2.Name = "xTxtCRmode" + module;
            box2.HorizontalAlignment = HorizontalAlignment.Left;
            box2.VerticalAlignment = VerticalAlignment.Top;
            box2.HorizontalContentAlignment = HorizontalAlignment.Center;
            box2.VerticalContentAlignment = VerticalAlignment.Center;
            box2.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            box2.Width = 95.0;
            box2.Height = 30.0;
            box2.TextWrapping = TextWrapping.NoWrap;
            this.dmCmd.QueryNumberFormat(globalVar.dCRresolution[num].ToString(), out str3);
            box2.Text = globalVar.dCRresolution[num].ToString(str3);
            box2.FontFamily = new FontFamily("Arial");
            box2.FontSize = 20.0;
            box2.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
            box2.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            box2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box2.PreviewKeyDown += new KeyEventHandler(win.TextBoxEnterPressed_PreviewKeyDown);
            System.Windows.Controls.Border border2 = new System.Windows.Controls.Border();
            border2.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
            border2.CornerRadius = new CornerRadius(5.0);
            border2.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            border2.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border2.SnapsToDevicePixels = true;
            border2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border2.Margin = new Thickness(101.0, 74.0, 0.0, 0.0);
            border2.Width = 95.0;
            border2.Height = 33.0;
            border2.VerticalAlignment = VerticalAlignment.Top;
            border2.HorizontalAlignment = HorizontalAlignment.Center;
            border2.Child = box2;
            Label label4 = new Label();
            label4.Content = "CV Mode (V)";
            label4.HorizontalAlignment = HorizontalAlignment.Left;
            label4.VerticalAlignment = VerticalAlignment.Top;
            label4.VerticalContentAlignment = VerticalAlignment.Center;
            label4.Margin = new Thickness(8.0, 110.0, 0.0, 0.0);
            label4.Width = 110.0;
            label4.Height = 28.0;
            label4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            label4.FontWeight = FontWeights.Bold;
            TextBox box3 = new TextBox();
            box3.Name = "xTxtCVmode" + module;
            box3.HorizontalAlignment = HorizontalAlignment.Left;
            box3.VerticalAlignment = VerticalAlignment.Top;
            box3.HorizontalContentAlignment = HorizontalAlignment.Center;
            box3.VerticalContentAlignment = VerticalAlignment.Center;
            box3.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            box3.Width = 95.0;
            box3.Height = 30.0;
            box3.TextWrapping = TextWrapping.NoWrap;
            this.dmCmd.QueryNumberFormat(globalVar.dCVresolution[num].ToString(), out str3);
            box3.Text = globalVar.dCVresolution[num].ToString(str3);
            box3.FontFamily = new FontFamily("Arial");
            box3.FontSize = 20.0;
            box3.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
            box3.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            box3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box3.PreviewKeyDown += new KeyEventHandler(win.TextBoxEnterPressed_PreviewKeyDown);
            System.Windows.Controls.Border border3 = new System.Windows.Controls.Border();
            border3.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
            border3.CornerRadius = new CornerRadius(5.0);
            border3.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            border3.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border3.SnapsToDevicePixels = true;
            border3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border3.Margin = new Thickness(101.0, 110.0, 0.0, 0.0);
            border3.Width = 95.0;
            border3.Height = 33.0;
            border3.VerticalAlignment = VerticalAlignment.Top;
            border3.HorizontalAlignment = HorizontalAlignment.Center;
            border3.Child = box3;
            Label label5 = new Label();
            label5.Content = "CP mode (W)";
            label5.HorizontalAlignment = HorizontalAlignment.Left;
            label5.VerticalAlignment = VerticalAlignment.Top;
            label5.VerticalContentAlignment = VerticalAlignment.Center;
            label5.Margin = new Thickness(8.0, 146.0, 0.0, 0.0);
            label5.Width = 110.0;
            label5.Height = 28.0;
            label5.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            label5.FontWeight = FontWeights.Bold;
            TextBox box4 = new TextBox();
            box4.Name = "xTxtCPmode" + module;
            box4.HorizontalAlignment = HorizontalAlignment.Left;
            box4.VerticalAlignment = VerticalAlignment.Top;
            box4.HorizontalContentAlignment = HorizontalAlignment.Center;
            box4.VerticalContentAlignment = VerticalAlignment.Center;
            box4.Width = 95.0;
            box4.Height = 30.0;
            box4.TextWrapping = TextWrapping.NoWrap;
            this.dmCmd.QueryNumberFormat(globalVar.dCPresolution[num].ToString(), out str3);
            box4.Text = globalVar.dCPresolution[num].ToString(str3);
            box4.FontFamily = new FontFamily("Arial");
            box4.FontSize = 20.0;
            box4.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
            box4.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            box4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            box4.PreviewKeyDown += new KeyEventHandler(win.TextBoxEnterPressed_PreviewKeyDown);
            System.Windows.Controls.Border border4 = new System.Windows.Controls.Border();
            border4.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
            border4.CornerRadius = new CornerRadius(5.0);
            border4.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            border4.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border4.SnapsToDevicePixels = true;
            border4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2f2f6d"));
            border4.Margin = new Thickness(101.0, 146.0, 0.0, 0.0);
            border4.Width = 95.0;
            border4.Height = 33.0;
            border4.VerticalAlignment = VerticalAlignment.Top;
            border4.HorizontalAlignment = HorizontalAlignment.Center;
            border4.Child = box4;
            Button button = new Button();
            button.Name = "xBtnCancel" + module;
            button.FontWeight = FontWeights.Bold;
            button.Content = "Cancel";
            button.HorizontalAlignment = HorizontalAlignment.Left;
            button.VerticalAlignment = VerticalAlignment.Top;
            button.Width = 95.0;
            button.Height = 30.0;
            button.Margin = new Thickness(14.0, 192.0, 0.0, 0.0);
            button.Click += new RoutedEventHandler(win.xBtnCancel_Click);
            Button button2 = new Button();
            button2.Name = "xResOk" + module;
            button2.FontWeight = FontWeights.Bold;
            button2.Content = "Update";
            button2.HorizontalAlignment = HorizontalAlignment.Left;
            button2.VerticalAlignment = VerticalAlignment.Top;
            button2.Width = 95.0;
            button2.Height = 30.0;
            button2.Margin = new Thickness(120.0, 192.0, 0.0, 0.0);
            button2.Click += new RoutedEventHandler(win.UpdateResSettings_Click);
            Grid grid = new Grid();
            grid.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            win.RegisterName(box.Name, box);
            win.RegisterName(box2.Name, box2);
            win.RegisterName(box3.Name, box3);
            win.RegisterName(box4.Name, box4);
            win.RegisterName(button.Name, button);
            win.RegisterName(button2.Name, button2);
            grid.Children.Add(label2);
            grid.Children.Add(label3);
            grid.Children.Add(label4);
            grid.Children.Add(label5);
            grid.Children.Add(border);
            grid.Children.Add(border2);
            grid.Children.Add(border3);
            grid.Children.Add(border4);
            grid.Children.Add(button);
            grid.Children.Add(button2);
            Grid grid2 = new Grid();
            grid2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cacac3"));
            grid2.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            grid2.Children.Add(label);
            grid2.Children.Add(rectangle);
            grid2.Children.Add(grid);
            win.Content = grid2;
            if (num == 1)
            {
                win.Top = 100.0;
                win.Left = 200.0;
            }
            else if (num == 2)
            {
                win.Top = 100.0;
                win.Left = 600.0;
            }
            else if (num == 3)
            {
                win.Top = 100.0;
                win.Left = 1000.0;
            }
            else if (num == 4)
            {
                win.Top = 100.0;
                win.Left = 1400.0;
            }
            win.ShowDialog();
        }

        // the inc/dec steps are a program setting, kept in the registry in every mode
        public void UpdateResSettings_Click(object sender, RoutedEventArgs e)
        {
            int axis;
            string module = UpdateModule(sender, out axis);
            string queryChan = module;

            if (globalVar.iInterfaceBus > 0)
            {
                if (globalVar.iModelSeries == 4)
                {
                    wrCommand.WriteData(0, "CHAN " + module + "\n");
                    queryChan = wrCommand.QueryData(0, "CHAN?\n");
                }
                else
                    queryChan = "1";
            }

            string ab = ChannelLetter(int.Parse(queryChan.Replace("A", "").Replace("B", "")));
            if (!SaveSettings("ModuleResolution" + queryChan,
                new[] { "dCCresolution" + ab + queryChan, "dCRresolution" + ab + queryChan, "dCVresolution" + ab + queryChan, "dCPresolution" + ab + queryChan },
                new[] { "xTxtCCmode", "xTxtCRmode", "xTxtCVmode", "xTxtCPmode" }, module))
                return;

            this.Close();
        }
    }
}
