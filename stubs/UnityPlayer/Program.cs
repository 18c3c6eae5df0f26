// Stand-in for Unity's player and for the mouse, keyboard and screen: builds the scene, runs frames, takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Noesis;
using UnityEngine;

namespace UnityPlayer
{
    /// <summary>
    /// Commands, one a line:
    ///   click NAME [N]               the N-th (from 1) visible element named NAME is clicked
    ///   select NAME INDEX [N]        item INDEX (from 0) of a list or combo box is chosen
    ///   doubleclick NAME INDEX [N]   the item is chosen and double-clicked
    ///   type NAME TEXT [N]           the text box's text becomes TEXT, the words after NAME joined by one space (none:
    ///                                the empty text); a last word that is a whole number, after a word of text, is N
    ///   show                         prints the visible elements
    ///   quit
    /// A word with spaces is written in quotes: a NAME with spaces, or a whole TEXT ("a  b", "TM3 16").
    /// </summary>
    public class Player
    {
        private const int c_MaxFrames = 100;

        private NoesisGUIPanel m_Panel;

        /// <summary>
        /// An element met on the walk through the screen, with what its ancestors allow.
        /// </summary>
        private class Node
        {
            public FrameworkElement Element;
            public bool Visible;
            public bool Enabled;
        }

        /// <summary>
        /// Starts the program, then runs the commands of standard input until quit or its end.
        /// </summary>
        public static void Main(string[] args)
        {
            Player player = new Player();
            player.Start();
            string sLine;
            while ((sLine = Console.ReadLine()) != null && sLine.Trim() != "quit")
            {
                player.Execute(sLine);
            }
        }

        /// <summary>
        /// Builds the scene (main window object with the Noesis panel, MainWindow and Coroutiner; a main camera),
        /// calls Awake and Start (an exception from Start is printed, as Unity logs it) and runs the first frames.
        /// Called again, it starts the program anew.
        /// The program takes its command line (args of Main) from the process: Environment.GetCommandLineArgs.
        /// </summary>
        public void Start()
        {
            PlayerLoop.Reset();
            GameObject main = new GameObject();
            m_Panel = main.AddComponent<NoesisGUIPanel>();
            m_Panel._xamlFile = "Assets/Noesis/Xaml/MainWindow.xaml";
            main.AddComponent<MainWindow>();
            main.AddComponent<Coroutiner>();
            new GameObject().AddComponent<Camera>();
            PlayerLoop.Awake();
            try
            {
                PlayerLoop.Start();
            }
            catch (Exception e)
            {
                PrintException(e);
            }
            RunFrames();
        }

        /// <summary>
        /// Runs one command, then frames until no coroutine waits (at most 100), and returns all that was
        /// printed meanwhile (also written to the console). An exception of the program is printed as a line
        /// "exception: ..." (its stack trace goes to stderr) and the player goes on, as Unity's player does.
        /// </summary>
        public string Execute(string line)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Run(line);
                RunFrames();
            }
            catch (Exception e)
            {
                PrintException(e);
            }
            finally
            {
                Console.SetOut(console);
            }
            console.Write(output.ToString());
            return output.ToString();
        }

        private static void PrintException(Exception e)
        {
            Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        private void RunFrames()
        {
            int nFrames = 0;
            do
            {
                PlayerLoop.Frame();
                nFrames++;
            }
            while (!PlayerLoop.IsIdle() && nFrames < c_MaxFrames);
        }

        private void Run(string line)
        {
            string[] words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(token => token.Groups[1].Success ? token.Groups[1].Value : token.Groups[2].Value).ToArray();
            if (words.Length == 0)
            {
                return;
            }
            int nNumber;
            bool bNumbers = words.Skip(2).All(word => int.TryParse(word, out nNumber));
            switch (words[0])
            {
                case "show":
                    Show(m_Panel.GetContent(), 0);
                    return;
                case "click":
                    if ((words.Length == 2 || words.Length == 3) && bNumbers)
                    {
                        Click(words[1], Number(words, 2));
                        return;
                    }
                    break;
                case "select":
                case "doubleclick":
                    if ((words.Length == 3 || words.Length == 4) && bNumbers)
                    {
                        Select(words[0], words[1], int.Parse(words[2]), Number(words, 3));
                        return;
                    }
                    break;
                case "type":
                    if (words.Length >= 2)
                    {
                        int nText = words.Length > 3 && int.TryParse(words[words.Length - 1], out nNumber) ? words.Length - 3 : words.Length - 2;
                        Type(words[1], string.Join(" ", words, 2, nText), Number(words, 2 + nText));
                        return;
                    }
                    break;
            }
            Console.WriteLine("usage: click NAME [N] | select NAME INDEX [N] | doubleclick NAME INDEX [N] | type NAME TEXT [N] | show | quit");
        }

        private static int Number(string[] words, int nIndex)
        {
            return words.Length > nIndex ? int.Parse(words[nIndex]) : 1;
        }

        private void Click(string name, int n)
        {
            BaseButton button = Target<BaseButton>("click", name, n, "nothing to click");
            if (button != null)
            {
                button.OnClick();
            }
        }

        /// <summary>
        /// A combo box opens its drop-down, takes the item and closes it; a double-click selects, then double-clicks.
        /// </summary>
        private void Select(string command, string name, int nItem, int n)
        {
            Selector selector = Target<Selector>(command, name, n, "not a list");
            if (selector == null)
            {
                return;
            }
            if (nItem < 0 || nItem >= selector.GetItems().Count())
            {
                Console.WriteLine(command + ": " + name + " has no item " + nItem + " (" + selector.GetItems().Count() + " items)");
                return;
            }
            ComboBox combo = selector as ComboBox;
            if (combo != null)
            {
                combo.SetIsDropDownOpen(true);
            }
            selector.SetSelectedIndex(nItem);
            if (combo != null)
            {
                combo.SetIsDropDownOpen(false);
            }
            if (command == "doubleclick")
            {
                selector.OnMouseDoubleClick();
            }
        }

        private void Type(string name, string text, int n)
        {
            TextBox textBox = Target<TextBox>("type", name, n, "not a text box");
            if (textBox != null)
            {
                textBox.SetText(text);
            }
        }

        /// <summary>
        /// The n-th visible element named so, if it takes input and is of the kind the command needs; else prints why not.
        /// </summary>
        private T Target<T>(string command, string name, int n, string sOtherKind) where T : FrameworkElement
        {
            List<Node> named = new List<Node>();
            Walk(m_Panel.GetContent(), true, true, named);
            named.RemoveAll(node => node.Element.GetName() != name);
            List<Node> visible = named.Where(node => node.Visible).ToList();
            if (named.Count == 0)
            {
                Console.WriteLine(command + ": " + name + " not found");
            }
            else if (visible.Count == 0)
            {
                Console.WriteLine(command + ": " + name + " is hidden");
            }
            else if (visible.Count < n)
            {
                Console.WriteLine(command + ": " + name + " " + n + " not found (" + visible.Count + " visible)");
            }
            else if (!visible[n - 1].Enabled)
            {
                Console.WriteLine(command + ": " + name + " is disabled");
            }
            else if (!(visible[n - 1].Element is T))
            {
                Console.WriteLine(command + ": " + name + " is a " + visible[n - 1].Element.GetType().Name + ", " + sOtherKind);
            }
            else
            {
                return (T)visible[n - 1].Element;
            }
            return null;
        }

        /// <summary>
        /// Every element of the screen in order; a list's rows hold its items (and their buttons) instead of its template.
        /// </summary>
        private void Walk(FrameworkElement element, bool bVisible, bool bEnabled, List<Node> nodes)
        {
            bVisible = bVisible && element.GetVisibility() == Visibility.Visible;
            bEnabled = bEnabled && element.GetIsEnabled();
            nodes.Add(new Node { Element = element, Visible = bVisible, Enabled = bEnabled });
            foreach (FrameworkElement child in Children(element))
            {
                Walk(child, bVisible, bEnabled, nodes);
            }
        }

        private static IEnumerable<FrameworkElement> Children(FrameworkElement element)
        {
            Selector selector = element as Selector;
            if (selector == null)
            {
                return element.GetVisualChildren().Cast<FrameworkElement>();
            }
            return selector.GetItems().m_Items.SelectMany(Row);
        }

        /// <summary>
        /// An item that is an element shows itself; a data item shows its properties, its element properties below.
        /// </summary>
        private static IEnumerable<FrameworkElement> Row(BaseComponent item)
        {
            if (item is FrameworkElement)
            {
                return new[] { (FrameworkElement)item };
            }
            return Properties(item).Select(p => p.GetValue(item)).OfType<FrameworkElement>();
        }

        private static IEnumerable<PropertyInfo> Properties(BaseComponent item)
        {
            return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// One line per visible element that shows something (a name, a control, a text), indented by depth.
        /// </summary>
        private void Show(FrameworkElement element, int nDepth)
        {
            if (element.GetVisibility() != Visibility.Visible)
            {
                return;
            }
            string line = Describe(element);
            if (line != null)
            {
                Console.WriteLine(new string(' ', 2 * nDepth) + line);
                nDepth++;
            }
            Selector selector = element as Selector;
            if (selector == null)
            {
                foreach (FrameworkElement child in Children(element))
                {
                    Show(child, nDepth);
                }
                return;
            }
            for (uint i = 0; i < selector.GetItems().Count(); i++)
            {
                BaseComponent item = selector.GetItems().Get(i);
                string mark = "[" + i + "]" + (i == selector.GetSelectedIndex() ? "*" : " ");
                if (item is FrameworkElement)
                {
                    Console.WriteLine(new string(' ', 2 * nDepth) + mark + " " + Describe((FrameworkElement)item));
                    continue;
                }
                Console.WriteLine(new string(' ', 2 * nDepth) + mark + " " + DescribeItem(item));
                foreach (FrameworkElement child in Row(item))
                {
                    Show(child, nDepth + 1);
                }
            }
        }

        /// <summary>
        /// Type, name, text or content, "checked", "disabled"; null for an element that shows nothing of its own.
        /// </summary>
        private static string Describe(FrameworkElement element)
        {
            string name = element.GetName();
            string text = null;
            if (element is TextBlock)
            {
                text = ((TextBlock)element).GetText();
            }
            else if (element is TextBox)
            {
                text = ((TextBox)element).GetText();
            }
            else if (element is ContentControl && ((ContentControl)element).GetContent() != null)
            {
                text = ((ContentControl)element).GetContent().AsString();
            }
            bool bShows = name.Length > 0 || (element is Control && !(element is ScrollViewer)) || (element is TextBlock && text.Length > 0);
            if (!bShows)
            {
                return null;
            }
            string line = element.GetType().Name;
            if (name.Length > 0)
            {
                line += " " + name;
            }
            if (text != null)
            {
                line += " " + Quote(text);
            }
            if (element is ToggleButton && ((ToggleButton)element).GetIsChecked() == true)
            {
                line += " checked";
            }
            if (!element.GetIsEnabled())
            {
                line += " disabled";
            }
            return line;
        }

        /// <summary>
        /// A data item's public properties (elements among them are shown below the item): Name="text" Number=1.
        /// </summary>
        private static string DescribeItem(BaseComponent item)
        {
            if (item.AsString() != null)
            {
                return Quote(item.AsString());
            }
            List<string> values = new List<string>();
            foreach (PropertyInfo property in Properties(item))
            {
                object value = property.GetValue(item);
                if (value is FrameworkElement)
                {
                    continue;
                }
                string text = value is string ? Quote((string)value) : Convert.ToString(value, CultureInfo.InvariantCulture);
                values.Add(property.Name + "=" + (value == null ? "null" : text));
            }
            return string.Join(" ", values);
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }
    }
}
