/*
 * Builds one Revit ribbon tab holding a single panel of push buttons and pulldown menus, and binds
 * each push button to a command class in this assembly by that class's full type name. Initialize
 * creates the tab and the panel and stores the panel in the static Panel field. It then adds every
 * item in display order, and each Add and lookup method works against that field. Lookups go
 * through GetRibbonItems, which flattens the panel and the children of its pulldowns so any item
 * can be found by its Name. The twelve CUSTOM TAG buttons start hidden, and LoadCustomTagButtons
 * later relabels and reveals them from the database's custom tag definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

using Autodesk.Revit.UI;
using Autodesk.Windows;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace WELVANOR
{
    /// <summary>
    /// Static class, so its whole state is the Panel and Path fields, shared by every caller for
    /// the session.
    /// </summary>
    public static class VMRibbon
    {
        /// <summary>
        /// Revit UI panel that all items are added to; the using alias picks
        /// Autodesk.Revit.UI.RibbonPanel over the Autodesk.Windows type of the same name. It stays
        /// null until Initialize assigns it. GetRibbonItems checks for null, but AddButton,
        /// AddAboutButton and AddPulldownButton call Panel.AddItem directly, so they must run only
        /// after Initialize has set it.
        /// </summary>
        public static RibbonPanel Panel = null;

        /// <summary>
        /// Returns a flat list with the panel's top-level items first, in panel order, followed by
        /// the children of each pulldown in turn. For example, MODEL, TAGS and HANGERS come before
        /// MOVE MEP, and MOVE MEP comes before AUTO TAG. Only one level of nesting is expanded. The
        /// list is rebuilt from the live panel on every call, so it always reflects items added
        /// since the last call.
        /// </summary>
        public static List<RibbonItem> GetRibbonItems()
        {
            // Starts empty, so when Panel is still null the caller gets an empty list and not an
            // exception. GetRibbonItem then returns null, and the pulldown and icon methods
            // quietly do nothing.
            List<RibbonItem> ribbonItems = new();
            if (Panel != null)
            {
                ribbonItems = Panel.GetItems().ToList();
                // The pulldowns are copied into their own list first because the loop below
                // appends to ribbonItems, and appending to a List while enumerating it would
                // throw. The exact GetType comparison matches only items whose runtime type is
                // PulldownButton itself, so items of a derived type are not expanded.
                List<RibbonItem> pulldowns = ribbonItems.Where(x => x.GetType() == typeof(PulldownButton)).ToList();
                foreach (RibbonItem item in pulldowns)
                {
                    // Children go after all top-level items, so when a pulldown and one of its
                    // children share a Name, the top-level item is found first.
                    ribbonItems.AddRange(((PulldownButton)item).GetItems().ToList());
                }
            }
            return ribbonItems;
        }

        /// <summary>
        /// Linear search over a freshly built list, with an ordinal, case-sensitive string
        /// comparison on Name; it returns null when nothing matches. Because top-level items are
        /// listed first, the Name "CONNECT" resolves to the CONNECT pulldown and not to its child
        /// button of the same Name, which is what AddButtonToPulldown needs when it looks up that
        /// pulldown.
        /// </summary>
        public static RibbonItem GetRibbonItem(string Name)
        {
            return GetRibbonItems().FirstOrDefault(x => x.Name == Name);
        }

        /// <summary>
        /// File path of the assembly that contains this class, read once when the type is
        /// initialised. Every PushButtonData pairs it with a command's full type name so Revit can
        /// load and run that command when the button is clicked.
        /// </summary>
        public static string Path = Assembly.GetExecutingAssembly().Location;

        /// <summary>
        /// Adds a large top-level push button that uses the shared CommandAvailability class. Icon
        /// is a file name under the RESOURCES/IMAGES folder of the WELVANOR assembly.
        /// </summary>
        public static void AddButton(string Name, string Text, string Icon, string Command, string ToolTip, string ToolTipImage = null)
        {
            // Name is the internal key that GetRibbonItem matches, Text is the visible caption,
            // and Command is the full type name of the command class that Revit resolves inside
            // the assembly at Path.
            PushButtonData button = new(Name, Text, Path, Command);
            // A relative component URI loads the image from the embedded resources of the WELVANOR
            // assembly, not from disk.
            button.LargeImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/" + Icon, UriKind.Relative));
            // Tooltip strings are built in Initialize; a doubled Environment.NewLine there
            // produces a blank line between the summary and the bullet steps.
            button.ToolTip = ToolTip;
            // Revit creates the named availability type to decide when the button is enabled.
            // Every button made by AddButton or AddButtonToPulldown shares CommandAvailability,
            // and only the About button uses its own type.
            button.AvailabilityClassName = typeof(CommandAvailability).FullName;
            // Items appear in the order they are added, so the order of calls in Initialize sets
            // the left-to-right layout of the panel.
            Panel.AddItem(button);
        }

        /// <summary>
        /// Adds the fixed-name ABOUT button with the VM image. It is the one push button that uses
        /// AboutCommandAvailability and not CommandAvailability.
        /// </summary>
        public static void AddAboutButton()
        {
            PushButtonData button = new("ABOUT", "VM", Path, typeof(AboutCommand).FullName);
            button.LargeImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/VM.PNG", UriKind.Relative));
            button.ToolTip = "DISPLAY VIRTUAL MECHANICAL INFORMATION";
            button.AvailabilityClassName = typeof(AboutCommandAvailability).FullName;
            Panel.AddItem(button);
        }

        /// <summary>
        /// Adds a pulldown that only holds other buttons and has no command of its own. It must be
        /// added before any AddButtonToPulldown or AddSeparatorToPulldown call that names it,
        /// because those calls look the pulldown up by Name on the live panel.
        /// </summary>
        public static void AddPulldownButton(string Name, string Text, string Icon, string ToolTip)
        {
            PulldownButtonData button = new(Name, Text);
            button.LargeImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/" + Icon, UriKind.Relative));
            button.ToolTip = ToolTip;
            Panel.AddItem(button);
        }

        public static void AddButtonToPulldown(string Name, string Text, string Icon, string Command, string PulldownName, string ToolTip, string ToolTipImage = null)
        {
            // Same roles for Name, Text and Command as in AddButton, but here the button goes into
            // an existing pulldown and not onto the panel.
            PushButtonData button = new(Name, Text, Path, Command);
            // A null Icon leaves LargeImage unset. Initialize passes null for most menu entries,
            // giving text-only lines, and passes an on or off image file for the toggle-style
            // entries.
            if (Icon != null)
            {
                button.LargeImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/" + Icon, UriKind.Relative));
            }
            button.ToolTip = ToolTip;
            // Set only when an image file name is given. In Initialize that happens only for SHOW
            // POINTS, which passes a key image.
            if (ToolTipImage != null)
            {
                button.ToolTipImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/" + ToolTipImage, UriKind.Relative));
            }
            button.AvailabilityClassName = typeof(CommandAvailability).FullName;
            // The as cast yields null both when no item has that Name and when the item found is
            // not a pulldown. In either case the button is dropped without an exception, so a
            // misspelled PulldownName simply leaves the entry off the menu.
            PulldownButton pulldown = GetRibbonItem(PulldownName) as PulldownButton;
            if (pulldown != null)
            {
                // Entries are appended to the end of the pulldown, so their order in Initialize is
                // their order in the menu.
                pulldown.AddPushButton(button);
            }
        }
        /// <summary>
        /// Appends a separator after whatever the named pulldown currently holds, so its position
        /// depends entirely on where the call sits among the AddButtonToPulldown calls. It does
        /// nothing if the pulldown is not found.
        /// </summary>
        public static void AddSeparatorToPulldown(string PulldownName)
        {
            PulldownButton pulldown = GetRibbonItem(PulldownName) as PulldownButton;
            if (pulldown != null) 
            { 
                pulldown.AddSeparator();
            }
        }

        /// <summary>
        /// Replaces the large image of a push button found by Name, whether it is on the panel or
        /// inside a pulldown. Names that match nothing, or that match a pulldown, are ignored. Icon
        /// is a file name in the same embedded image folder used everywhere else in this class.
        /// </summary>
        public static void SetButtonIcon(string Name, string Icon)
        {
            PushButton button = GetRibbonItem(Name) as PushButton;
            if (button != null)
            {
                button.LargeImage = new BitmapImage(new Uri(@"/WELVANOR;COMPONENT/RESOURCES/IMAGES/" + Icon, UriKind.Relative));
            }
        }

        /// <summary>
        /// The prefix matches the buttons named CUSTOM TAG 0 through CUSTOM TAG 11 that Initialize
        /// adds to the TAGS pulldown. Hidden buttons stay in the pulldown with their Names
        /// unchanged, so later prefix searches still find them.
        /// </summary>
        public static void HideCustomTagButtons()
        {
            // Cast requires every item whose Name starts with the prefix to be a PushButton; any
            // other item type with such a Name would make Cast throw.
            List<PushButton> buttons = GetRibbonItems().Where(x => x.Name.StartsWith("CUSTOM TAG")).Cast<PushButton>().ToList();
            foreach (PushButton button in buttons)
            {
                button.Visible = false;
            }
        }

        /// <summary>
        /// Hides every custom tag button first, so buttons shown by an earlier load with more
        /// definitions do not stay visible. For example, if an earlier load showed five buttons and
        /// the database now has two definitions, buttons 2 to 4 end up hidden.
        /// </summary>
        public static void LoadCustomTagButtons()
        {
            // The buttons come back in the pulldown's item order, which Initialize fills from
            // CUSTOM TAG 0 to CUSTOM TAG 11. Definition i is therefore paired with the button
            // named CUSTOM TAG i and its CustomTag command of the same number.
            List<PushButton> buttons = GetRibbonItems().Where(x => x.Name.StartsWith("CUSTOM TAG")).Cast<PushButton>().ToList();
            foreach (PushButton button in buttons)
            {
                button.Visible = false;
            }
            WELVANORDatabase database = WELVANORDatabase.GetVDCDatabase();
            // With no database, the method returns after the hiding step above, leaving every
            // custom tag button hidden.
            if (database == null) return;
            // Walks the definitions in list order; their position in CustomTagDefinitions, not any
            // property of the definition, decides which button each one takes.
            for (int i = 0; i < database.CustomTagDefinitions.Count; i++)
            {
                WELVANORDatabase.WELVANORCustomTagDefinition definition = database.CustomTagDefinitions[i];
                try
                {
                    // Indexing past the last button throws ArgumentOutOfRangeException, and the
                    // catch below turns that into the end of the loop. With 14 definitions,
                    // buttons 0 to 11 are relabelled and shown and definitions 12 and 13 get no
                    // button. With 3 definitions, buttons 0 to 2 are shown and buttons 3 to 11
                    // stay hidden.
                    PushButton button = buttons[i];
                    // Only the visible caption changes; Name stays CUSTOM TAG n, so the prefix
                    // search in both methods keeps finding the button on every later reload.
                    button.ItemText = definition.Name;
                    button.Visible = true;
                }
                catch (Exception)
                {
                    // Any exception raised inside the try, not only a missing button, stops the
                    // loop here, and the remaining definitions are left without a shown button.
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the whole ribbon and must run before any other method in this class that adds
        /// items. It reads VMREVIT.UICAPP and VMREVIT.ProductShortName, which must already be set
        /// when it is called.
        /// </summary>
        public static void Initialize()
        {
            // The tab must exist before the next line asks for a panel on it, because
            // CreateRibbonPanel places the panel on a tab by that tab's name.
            VMREVIT.UICAPP.CreateRibbonTab(VMREVIT.ProductShortName);
            // The panel has the same name as the tab and is stored in Panel; every Add call below
            // writes into it.
            Panel = VMREVIT.UICAPP.CreateRibbonPanel(VMREVIT.ProductShortName, VMREVIT.ProductShortName);
            // Added first, so the About button sits at the left end of the panel.
            AddAboutButton();
            AddButton("DATABASE", "DB", "DATABASE.PNG", typeof(ServicesCommand).FullName, "EDIT VM DATABASE");

            // Each pulldown is created before its entries; the child calls then reach it through
            // GetRibbonItem by the Name given here.
            AddPulldownButton("MODEL", "MODEL", "MODEL.PNG", "MODELING TOOLS");
            // Tooltip text is a summary, a blank line made by the doubled NewLine, then one bullet
            // line per step, the same layout the entries below follow.
            AddButtonToPulldown("MOVE MEP", "MOVE MEP", null, typeof(MoveMEPCommand).FullName, "MODEL", "MOVE SELECTED MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO MOVE" +
                Environment.NewLine + "● SELECT ORIGIN ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "PARTS MAY BE ROTATED TO MATCH DESTINATION HEIGHT AND DIRECTION VECTORS");
            AddButtonToPulldown("COPY MEP", "COPY MEP", null, typeof(CopyMEPCommand).FullName, "MODEL", "COPY SELECTED MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO COPY" +
                Environment.NewLine + "● SELECT ORIGIN ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● CONTINUE SELECTING DESTINATIONS" +
                Environment.NewLine + "● ESCAPE TO COMPLETE COMMAND" +
                Environment.NewLine + Environment.NewLine + "PARTS MAY BE ROTATED TO MATCH DESTINATION HEIGHT AND DIRECTION VECTORS");
            AddButtonToPulldown("ROTATE MEP", "ROTATE MEP", null, typeof(RotateMEPCommand).FullName, "MODEL", "ROTATE SELECTED MEP ELEMENTS AROUND SELECTED CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO ROTATE" +
                Environment.NewLine + "● SELECT AXIS ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● ENTER DEGREE INCREMENT" +
                Environment.NewLine + "● SELECT ELEMENT AGAIN TO ROTATE" +
                Environment.NewLine + "● SHIFT SELECT FOR OPPOSITE ROTATION" +
                Environment.NewLine + "● ESCAPE TO COMPLETE COMMAND");
            // Separates the move, copy and rotate entries from the align group that follows.
            AddSeparatorToPulldown("MODEL");
            AddButtonToPulldown("ALIGN MEP", "ALIGN MEP", null, typeof(AlignMEPCommand).FullName, "MODEL", "ALIGN AND CONNECT MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● SELECT ELEMENT TO ALIGN NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR");
            AddButtonToPulldown("ALIGN MEP TOP", "ALIGN MEP TOP", null, typeof(AlignMEPTopCommand).FullName, "MODEL", "ALIGN TOP OF MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● SELECT ELEMENT TO ALIGN NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SHIFT SELECT DESTINATION TO ALIGN INSULATION");
            AddButtonToPulldown("ALIGN MEP CENTER", "ALIGN MEP CENTER", null, typeof(AlignMEPCenterCommand).FullName, "MODEL", "ALIGN CENTER OF MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● SELECT ELEMENT TO ALIGN NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR");
            AddButtonToPulldown("ALIGN MEP BOTTOM", "ALIGN MEP BOTTOM", null, typeof(AlignMEPBottomCommand).FullName, "MODEL", "ALIGN BOTTOM OF MEP ELEMENTS FROM ORIGIN CONNECTOR TO DESTINATION CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "● SELECT ELEMENT TO ALIGN NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR" +
                Environment.NewLine + "● SHIFT SELECT DESTINATION TO ALIGN INSULATION");
            // Separates the align group from the workplane entry.
            AddSeparatorToPulldown("MODEL");
            AddButtonToPulldown("SET MEP WORKPLANE", "SET MEP WORKPLANE", null, typeof(SetWorkplaneCommand).FullName, "MODEL", "SET WORKPLANE THROUGH THE SELECTED MEP ELEMENT" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT MEP ELEMENT" +
                Environment.NewLine + "● SELECT ELEMENT AGAIN TO ROTATE" +
                Environment.NewLine + "● SHIFT SELECT FOR OPPOSITE ROTATION" +
                Environment.NewLine + "● ESCAPE TO COMPLETE COMMAND");

            // TAGS holds the fixed tag commands first and, after a separator, the twelve custom
            // tag slots.
            AddPulldownButton("TAGS", "TAGS", "TAGS.PNG", "TAG TOOLS");
            AddButtonToPulldown("AUTO TAG", "AUTO TAG", null, typeof(AutoTagCommand).FullName, "TAGS", "AUTOMATICALLY PLACE SPEC DRIVEN FABRICATION TAGS WHERE DIRECTLY CONNECTED TO SIZE, SHAPE, ELEVATION, OR BRANCH CHANGING FITTINGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO AUTO TAG" +
                Environment.NewLine + "● RISERS IN THE VIEW WILL NOT BE TAGGED");
            AddButtonToPulldown("SIZE TAG", "SIZE TAG", null, typeof(SizeTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION SIZE TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("ELEVATION TAG", "ELEVATION TAG", null, typeof(ElevationTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN ELEVATION TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("COMBO TAG", "COMBO TAG", null, typeof(ComboTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION COMBO TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("NUMBER TAG", "NUMBER TAG", null, typeof(NumberTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION NUMBER TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("LENGTH TAG", "LENGTH TAG", null, typeof(LengthTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION LENGTH TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("OFFSET TAG", "OFFSET TAG", null, typeof(OffsetTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION OFFSET TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("EXT1 TAG", "EXT1 TAG", null, typeof(Ext1TagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION EXT1 TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("EXT2 TAG", "EXT2 TAG", null, typeof(Ext2TagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION EXT2 TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("ANGLE TAG", "ANGLE TAG", null, typeof(AngleTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION ANGLE TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("RADIUS TAG", "RADIUS TAG", null, typeof(RadiusTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION RADIUS TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("SLOPE TAG", "SLOPE TAG", null, typeof(SlopeTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION SLOPE TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("ALIAS TAG", "ALIAS TAG", null, typeof(AliasTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION ALIAS TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("LOAD TAG", "LOAD TAG", null, typeof(LoadTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION LOAD TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("POINT LOAD TAG", "POINT LOAD TAG", null, typeof(PointLoadTagCommand).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION POINT LOAD TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("RACK TAG", "RACK TAG", null, typeof(RackTagCommand).FullName, "TAGS", "STACK SPEC DRIVEN FABRICATION TAGS FOR RACKS OF STRAIGHTS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT SELECT STRAIGHTS" +
                Environment.NewLine + "● SELECT PLACEMENT POINT" +
                Environment.NewLine + "● SHIFT SELECT PLACEMENT TO EXCLUDE ELEVATION TAG");
            AddButtonToPulldown("DIMENSION MEP", "DIMENSION MEP", null, typeof(DimensionMEPCommand).FullName, "TAGS", "CREATE WORKPLANE THROUGH THE SELECTED MEP ELEMENT AND BEGIN DIMENSION COMMAND" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT MEP ELEMENT" +
                Environment.NewLine + "● SELECT ELEMENT AGAIN TO ROTATE WORKPLANE" +
                Environment.NewLine + "● SHIFT SELECT FOR OPPOSITE ROTATION" +
                Environment.NewLine + "● ESCAPE TO COMPLETE ROTATION" +
                Environment.NewLine + "● SELECT DIMENSION REFERENCES" +
                Environment.NewLine + "● ESCAPE TO COMPLETE COMMAND");
            // Everything added to TAGS after this separator is a custom tag slot, hidden at
            // startup by the last line of this method.
            AddSeparatorToPulldown("TAGS");
            // Custom tag slots must keep the CUSTOM TAG name prefix and be added in number order,
            // because LoadCustomTagButtons pairs database definitions with these buttons by
            // position. All twelve share one tooltip and have no icon, since their caption is
            // replaced at load time.
            AddButtonToPulldown("CUSTOM TAG 0", "CUSTOM TAG 0", null, typeof(CustomTag0Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 1", "CUSTOM TAG 1", null, typeof(CustomTag1Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 2", "CUSTOM TAG 2", null, typeof(CustomTag2Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 3", "CUSTOM TAG 3", null, typeof(CustomTag3Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 4", "CUSTOM TAG 4", null, typeof(CustomTag4Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 5", "CUSTOM TAG 5", null, typeof(CustomTag5Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 6", "CUSTOM TAG 6", null, typeof(CustomTag6Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 7", "CUSTOM TAG 7", null, typeof(CustomTag7Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 8", "CUSTOM TAG 8", null, typeof(CustomTag8Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 9", "CUSTOM TAG 9", null, typeof(CustomTag9Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            AddButtonToPulldown("CUSTOM TAG 10", "CUSTOM TAG 10", null, typeof(CustomTag10Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");
            // The last slot; with twelve slots added here, LoadCustomTagButtons can show at most
            // twelve definitions.
            AddButtonToPulldown("CUSTOM TAG 11", "CUSTOM TAG 11", null, typeof(CustomTag11Command).FullName, "TAGS", "PLACE SPEC DRIVEN FABRICATION CUSTOM TAGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE TAG SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO TAG" +
                Environment.NewLine + "● HOLD BREAK TO OVERRIDE SPEC LOCATION" +
                Environment.NewLine + "● HOLD INSERT FOR MANUAL PLACEMENT");

            // HANGERS uses three separators to split it into four groups: placement, rack hangers,
            // rod and bearing lengths, and load estimation.
            AddPulldownButton("HANGERS", "HANGERS", "HANGERS.PNG", "HANGER TOOLS");
            AddButtonToPulldown("AUTO HANGER", "AUTO HANGER", null, typeof(AutoHangerCommand).FullName, "HANGERS", "PLACE SPEC DRIVEN FABRICATION HANGERS AUTOMATICALLY" +
                Environment.NewLine + Environment.NewLine + "● DEFINE HANGER SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION PARTS TO HANG MULTIPLE RUNS" +
                Environment.NewLine + "● OPTIONALLY POSTSELECT STRAIGHT NEAR DESIRED STARTING CONNECTOR");
            AddButtonToPulldown("MANUAL HANGER", "MANUAL HANGER", null, typeof(ManualHangerCommand).FullName, "HANGERS", "PLACE SPEC DRIVEN FABRICATION HANGERS MANUALLY" +
                Environment.NewLine + Environment.NewLine + "● DEFINE HANGER SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION STRAIGHT" +
                Environment.NewLine + "● SELECT PLACEMENT POINT");
            AddSeparatorToPulldown("HANGERS");
            AddButtonToPulldown("RACK HANGERS", "RACK HANGERS", null, typeof(RackHangerCommand).FullName, "HANGERS", "PLACE SPEC DRIVEN FABRICATION RACK HANGERS AUTOMATICALLY" +
                Environment.NewLine + Environment.NewLine + "● DEFINE SPECS FOR RACK HANGERS" +
                Environment.NewLine + "● SELECT INSIDE AND OUTSIDE STRAIGHTS NEAR DESIRED STARTING CONNECTOR" +
                Environment.NewLine + Environment.NewLine + "WHEN USING SERVICE SPECIFIED HANGERS:" +
                Environment.NewLine + "● SELECT INTERNAL RUNS WHERE APPLICABLE" +
                Environment.NewLine + "● ESCAPE TO COMPLETE COMMAND");
            // Entries with no steps to show pass a single-line tooltip with no bullet section.
            AddButtonToPulldown("RACK HANGER SPEC", "RACK HANGER SPEC", null, typeof(MultiServiceHangerSpecCommand).FullName, "HANGERS", "DEFINE SPECS FOR RACK HANGER AUTOMATION");
            AddSeparatorToPulldown("HANGERS");
            AddButtonToPulldown("EXTEND TO REFERENCE", "EXTEND TO REFERENCE", null, typeof(ExtendToReferenceCommand).FullName, "HANGERS", "EXTEND RODS TO A SELECTED REFERENCE PLANE" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● SELECT REFERENCE PLANE");
            AddButtonToPulldown("ROUND ROD LENGTH", "ROUND ROD LENGTH", null, typeof(RoundRodsCommand).FullName, "HANGERS", "ROUND ROD LENGTH UP TO THE NEAREST GIVEN INCREMENT" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER ROUNDING INCREMENT IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddButtonToPulldown("SET ROD LENGTH", "SET ROD LENGTH", null, typeof(SetRodsCommand).FullName, "HANGERS", "SET ROD LENGTH TO A GIVEN VALUE" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER LENGTH IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddButtonToPulldown("ADD ROD LENGTH", "ADD ROD LENGTH", null, typeof(AddRodLengthCommand).FullName, "HANGERS", "ADD LENGTH TO SELECTED RODS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER LENGTH TO ADD IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddSeparatorToPulldown("HANGERS");
            AddButtonToPulldown("ROUND BEARING LENGTH", "ROUND BEARING LENGTH", null, typeof(RoundBearingLengthCommand).FullName, "HANGERS", "ROUND BEARING LENGTHS TO A GIVEN INCREMENT" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER ROUNDING INCREMENT IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddButtonToPulldown("SET BEARING LENGTH", "SET BEARING LENGTH", null, typeof(SetBearingLengthCommand).FullName, "HANGERS", "SET BEARINGS TO A GIVEN LENGTH" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER LENGTH IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddButtonToPulldown("SET ROD TO ROD", "SET ROD TO ROD", null, typeof(SetRodToRodLengthCommand).FullName, "HANGERS", "SET DISTANCE BETWEEN RODS TO A GIVEN VALUE" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION HANGERS" +
                Environment.NewLine + "● ENTER DISTANCE IN IMPERIAL INCHES OR METRIC MILLIMETERS");
            AddSeparatorToPulldown("HANGERS");
            AddButtonToPulldown("ESTIMATE HANGER LOAD", "ESTIMATE HANGER LOAD", null, typeof(EstimateHangerLoadCommand).FullName, "HANGERS", "POPULATE THE VM HANGER LOAD PARAMETER BY EVENLY DISTRIBUTING THE WEIGHT OF SELECTED PARTS BETWEEN SELECTED HANGERS" +
                Environment.NewLine + Environment.NewLine + "● SELECT FABRICATION PARTS AND HANGERS" +
                Environment.NewLine + "● CALCULATED PARTS WILL BE HIDDEN IN VIEW" +
                Environment.NewLine + "● SHOW HIDDEN ELEMENTS WHEN LOAD DISTRIBUTION IS COMPLETE" +
                Environment.NewLine + Environment.NewLine + "● DRY WEIGHT IS CALCULATED FOR HVAC FABRICATION PARTS" +
                Environment.NewLine + "● WET WEIGHT IS CALCULATED FOR PIPE FABRICATION PARTS");

            // OPENINGS holds an automatic and a manual placement entry.
            AddPulldownButton("OPENINGS", "OPENINGS", "OPENINGS.PNG", "OPENING TOOLS");
            AddButtonToPulldown("AUTO OPENING", "AUTO OPENING", null, typeof(AutoOpeningCommand).FullName, "OPENINGS", "AUTOMATICALLY PLACE SPEC DRIVEN OPENINGS WHERE FABRICATION PARTS INTERSECT MODEL ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE OPENING SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● SET UP 3D VIEW SHOWING LINKED MODELS AND CATEGORIES DESIRED FOR OPENING AUTOMATION" +
                Environment.NewLine + "● PRESELECT FABRICATION ELEMENTS");
            AddButtonToPulldown("MANUAL OPENING", "MANUAL OPENING", null, typeof(ManualOpeningCommand).FullName, "OPENINGS", "MANUALLY PLACE SPEC DRIVEN OPENINGS" +
                Environment.NewLine + Environment.NewLine + "● DEFINE OPENING SPECS WITHIN THE VM DATABASE" +
                Environment.NewLine + "● PRESELECT FABRICATION ELEMENTS" +
                Environment.NewLine + "● SELECT PLACEMENT POINT FOR OPENING");

            // A top-level push button placed between pulldowns; its position comes only from where
            // this call sits in the sequence.
            AddButton("FILTER", "FILTER", "SELECTION.PNG", typeof(FilterCommand).FullName, "FILTER VIEWS OR SELECTIONS USING REVIT RULE BASED FILTERS");

            // The pulldown Name CONNECT is reused as the Name of its first child on the next line.
            AddPulldownButton("CONNECT", "CONNECT", "CONNECT.PNG", "CONNECTION TOOLS");
            // GetRibbonItem("CONNECT") always returns the pulldown and never this child, because
            // top-level items are searched first. That is why this call still finds its parent,
            // and any later lookup of this button by Name would reach the pulldown instead.
            AddButtonToPulldown("CONNECT", "CONNECT MEP", null, typeof(ConnectCommand).FullName, "CONNECT", "CONNECT MEP ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT MEP ELEMENTS TO BE CONNECTED");
            AddButtonToPulldown("DISCONNECT", "DISCONNECT MEP", null, typeof(DisconnectCommand).FullName, "CONNECT", "DISCONNECT MEP ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ONE OR MORE MEP ELEMENTS TO DISCONNECT ALL CONNECTORS" +
                Environment.NewLine + "● OPTIONALLY POSTSELECT MEP ELEMENT NEAR CONNECTOR TO BE DISCONNECTED");

            // The VIEW pulldown takes its image from COLORS.PNG; image file names and item Names
            // are independent.
            AddPulldownButton("VIEW", "VIEW", "COLORS.PNG", "VIEW TOOLS");
            AddButtonToPulldown("ISOLATE ELEMENTS", "ISOLATE ELEMENTS", null, typeof(IsolateElementsCommand).FullName, "VIEW", "ISOLATE SELECTED ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO BE ISOLATED");
            AddButtonToPulldown("SHOW HIDDEN ELEMENTS", "SHOW HIDDEN ELEMENTS", null, typeof(ShowHiddenElementsCommand).FullName, "VIEW", "REVEAL ALL ELEMENTS");
            AddButtonToPulldown("CLEAR GRAPHIC OVERRIDES", "CLEAR GRAPHIC OVERRIDES", null, typeof(ClearElementGraphicOverridesCommand).FullName, "VIEW", "CLEAR ELEMENT GRAPHIC AND COLOR OVERRIDES" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO BE CLEARED");
            AddSeparatorToPulldown("VIEW");
            AddButtonToPulldown("APPLY GRAPHIC SPECS", "APPLY GRAPHIC SPECS", null, typeof(ApplyGraphicSpecs).FullName, "VIEW", "UPDATE VM FILTERS FOR THE CURRENT VIEW OR VIEW TEMPLATE" +
                Environment.NewLine + Environment.NewLine + "● DEFINE GRAPHIC SPECS WITHIN THE VM DATABASE");

            AddPulldownButton("NUMBER", "NUMBER", "NUMBERS.PNG", "NUMBER TOOLS");
            // Name and caption differ here, and only the Name, NUMBER ITEMS, is what GetRibbonItem
            // matches.
            AddButtonToPulldown("NUMBER ITEMS", "NUMBER  ITEMS", null, typeof(NumberPartsCommand).FullName, "NUMBER", "NUMBER SELECTED FABRICATION ITEMS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION ITEMS TO BE NUMBERD" +
                Environment.NewLine + "● SPECIFY STARTING NUMBER AND OPTIONS");
            AddButtonToPulldown("RENUMBER ASSEMBLIES", "RENUMBER ASSEMBLIES", null, typeof(RenumberAssembliesCommand).FullName, "NUMBER", "RENUMBER SELECTED ASSEMBLIES" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ASSEMBLIES TO BE RENUMBERD" +
                Environment.NewLine + "● SPECIFY STARTING NUMBER AND OPTIONS");
            AddButtonToPulldown("RENUMBER PACKAGES", "RENUMBER PACKAGES", null, typeof(RenumberPackagesCommand).FullName, "NUMBER", "RENUMBER SELECTED PACKAGES" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT PACKAGES TO BE RENUMBERD" +
                Environment.NewLine + "● SPECIFY STARTING NUMBER AND OPTIONS");

            // PACKAGE lists the package actions, then a separator and the settings entry.
            AddPulldownButton("PACKAGE", "PACKAGE", "PACKAGE.PNG", "PACKAGE TOOLS");
            AddButtonToPulldown("CREATE PACKAGE", "CREATE PACKAGE", null, typeof(CreatePackageCommand).FullName, "PACKAGE", "CREATE PACKAGES WITH SELECTED ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● CONFIGURE PACKAGE SETTINGS" +
                Environment.NewLine + "● PRESELECT ELEMENTS TO BE PACKAGED" +
                Environment.NewLine + "● SPECIFY PACKAGE NUMBER");
            AddButtonToPulldown("PICK PACKAGE", "PICK PACKAGE", null, typeof(PickPackageCommand).FullName, "PACKAGE", "CREATE PACKAGES BY PICKING STARTING AND ENDNING ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● CONFIGURE PACKAGE SETTINGS" +
                Environment.NewLine + "● SPECIFY STARTING NUMBER" +
                Environment.NewLine + "● SELECT STARTING AND ENDING ELEMENTS" +
                Environment.NewLine + "● CONTINUE SELECTING ENDING ELEMENTS OR ESCAPE TO COMPLETE COMMAND");
            AddButtonToPulldown("ADD TO PACKAGE", "ADD TO PACKAGE", null, typeof(AddPackageCommand).FullName, "PACKAGE", "ADD SELECTED ELEMENTS TO AN EXISTING PACKAGE" +
                Environment.NewLine + Environment.NewLine + "● CONFIGURE PACKAGE SETTINGS" +
                Environment.NewLine + "● PRESELECT ELEMENTS TO ADD" +
                Environment.NewLine + "● SELECT PACKAGE TO BE MODIFIED");
            AddButtonToPulldown("REMOVE FROM PACKAGE", "REMOVE FROM PACKAGE", null, typeof(RemovePackageCommand).FullName, "PACKAGE", "REMOVE SELECTED ELEMENTS FROM PACKAGES" +
                Environment.NewLine + Environment.NewLine + "● PRESELCT ELEMENTS TO BE REMOVED");
            AddButtonToPulldown("DELETE PACKAGE", "DELETE PACKAGE", null, typeof(ClearPackageCommand).FullName, "PACKAGE", "DELETE SELECTED PACKAGES" +
                Environment.NewLine + Environment.NewLine + "● PRESELCT PACKAGES TO BE DELETED");
            AddButtonToPulldown("SELECT PACKAGE", "SELECT PACKAGE", null, typeof(SelectPackageCommand).FullName, "PACKAGE", "SELECT ALL ELEMENTS BELONGING TO SELECTED PACKAGES" +
                Environment.NewLine + Environment.NewLine + "● PRESELCT PACKAGE ELEMENTS TO BE FILTERED");
            // Separates the package actions from the settings entry.
            AddSeparatorToPulldown("PACKAGE");
            AddButtonToPulldown("PACKAGE SETTINGS", "PACKAGE SETTINGS", null, typeof(PackageSettingsCommand).FullName, "PACKAGE", "DEFINE PACKAGE SETTINGS");

            // SCHEDULE holds three entries with no separators.
            AddPulldownButton("SCHEDULE", "SCHEDULE", "SCHEDULE.PNG", "SCHEDULING TOOLS");
            AddButtonToPulldown("CREATE SCHEDULE", "CREATE SCHEDULE", null, typeof(ScheduleCommand).FullName, "SCHEDULE", "SCHEDULE SELECTED ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO BE SCHEDULED" +
                Environment.NewLine + "● SPECIFY SCHEDULE TEMPLATE AND PARAMTERS");
            AddButtonToPulldown("ADD TO SCHEDULE", "ADD TO SCHEDULE", null, typeof(AddToScheduleCommand).FullName, "SCHEDULE", "ADD ELEMENTS TO AN EXISTING SCHEDULE" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT ELEMENTS TO BE ADDED" +
                Environment.NewLine + "● SPECIFY SCHEDULE TO BE ADDED TO");
            AddButtonToPulldown("REMOVE FROM SCHEDULE", "REMOVE FROM SCHEDULE", null, typeof(RemoveFromScheduleCommand).FullName, "SCHEDULE", "REMOVE ELEMENTS FROM AN EXISTING SCHEDULE" +
                Environment.NewLine + Environment.NewLine + "● SET CURRENT VIEW TO DESIRED SCHEDULE" +
                Environment.NewLine + "● PRESELECT ELEMENTS TO BE REMOVED");

            // Top-level push buttons SHEETS and QC sit between the SCHEDULE and EXPORT pulldowns.
            AddButton("SHEETS", "SHEETS", "CREATESHEETS.PNG", typeof(CreateSheetsCommand).FullName, "CREATE SHEETS VIEWS AND SCHEDULES USING ASSEMBLIES PACKAGES OR SCOPE BOXES");

            AddButton("QC", "QC", "QC.PNG", typeof(QCCommand).FullName, "CHECK FABRICATION ELEMENTS FOR COMMON QC ISSUES" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION ELEMENTS TO BE CHECKED" +
                Environment.NewLine + "● SPECIFY QC CHECKS AND OPTIONS");

            // The EXPORT pulldown takes its image from LOAD.PNG.
            AddPulldownButton("EXPORT", "EXPORT", "LOAD.PNG", "EXPORT AUTOMATION FILES");
            AddButtonToPulldown("FABRICATION MAJ", "FABRICATION MAJ", null, typeof(ExportMajCommand).FullName, "EXPORT", "EXPORT FABRICATION MAJ FILE" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT FABRICATION ELEMENTS TO BE EXPORTED" +
                Environment.NewLine + "● CONFIGURE MAJ EXPORT OPTIONS");
            AddButtonToPulldown("TIGERSTOP CUT LIST", "TIGERSTOP CUT LIST", null, typeof(ExportTigerStopCommand).FullName, "EXPORT", "GENERATE TIGERSTOP CUT LIST FILES FROM ANY APPLICABLE SCHEDULE");
            AddButtonToPulldown("TOTALSTATION LAYOUT POINTS", "TOTALSTATION LAYOUT POINTS", null, typeof(ExportPointsCommand).FullName, "EXPORT", "EXPORT TOTALSTATION LAYOUT POINTS" +
                Environment.NewLine + Environment.NewLine + "● OPEN SCHEDULE VIEW TO BE EXPORTED" +
                Environment.NewLine + "● VM PARAMETERS WILL BE UPDATED FOR ALL ELEMENTS WITHIN THE SCHEDULE" +
                Environment.NewLine + "● SPECIFY FILE NAME AND LOCATION");

            // POINTS mixes two toggle-style entries, whose icons reflect saved settings, with
            // plain update and settings entries.
            AddPulldownButton("POINTS", "POINTS", "LAYOUTPOINTS.PNG", "LAYOUT POINTS");
            // The icon reflects the saved AutoPointSetting value: the on image when it is true,
            // the off image otherwise. It is read only here at startup, and nothing in this method
            // changes it afterwards.
            string icon = "AUTOFABDATAON.PNG";
            if (!WELVANOR.Properties.Settings.Default.AutoPointSetting)
            {
                icon = "AUTOFABDATAOFF.PNG";
            }
            AddButtonToPulldown("AUTO POINT UPDATE", "AUTO UPDATE", icon, typeof(AutoVMPointCommand).FullName, "POINTS", "AUTOMATICALLY UPDATE VM POINT PARAMETERS");
            // The same icon variable is reset before each toggle, so one setting's choice never
            // carries over to the next entry.
            icon = "POINTSON.PNG";
            if (!WELVANOR.Properties.Settings.Default.ShowPointsSetting)
            {
                icon = "POINTSOFF.PNG";
            }
            // The only entry that also passes a tooltip image, which AddButtonToPulldown loads
            // from the same resource folder.
            AddButtonToPulldown("SHOW POINTS", "SHOW POINTS", icon, typeof(ShowPointsCommand).FullName, "POINTS", "DISPLAY POINTS FOR SELECTED ELEMENTS", "POINTKEY.PNG");
            AddSeparatorToPulldown("POINTS");
            AddButtonToPulldown("UPDATE SELECTED POINTS", "UPDATE SELECTED", null, typeof(UpdateSelectedPointsCommand).FullName, "POINTS", "UPDATE VM POINTS FOR SELECTED MEP ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT MEP ELEMENTS TO BE UPDATED");
            AddButtonToPulldown("UPDATE WORKSET POINTS", "UPDATE WORKSET", null, typeof(UpdateWorksetPointsCommand).FullName, "POINTS", "UPDATE VM POINTS FOR ALL MEP ELEMENTS IN THE CURRENT WORKSET");
            AddButtonToPulldown("UPDATE ALL POINTS", "UPDATE ALL", null, typeof(UpdateAllPointsCommand).FullName, "POINTS", "UPDATE VM POINTS FOR ALL MEP ELEMENTS");
            AddSeparatorToPulldown("POINTS");
            AddButtonToPulldown("POINT SETTINGS", "POINT SETTINGS", null, typeof(PointSettingsCommand).FullName, "POINTS", "DEFINE POINT SETTINGS");

            // The pulldown Name is VM DATA while its caption reads DATA; the child calls below
            // must use VM DATA.
            AddPulldownButton("VM DATA", "DATA", "SERVICES.PNG", "VM PARAMETERS");
            icon = "AUTOFABDATAON.PNG";
            if (!WELVANOR.Properties.Settings.Default.AutoParameterSetting)
            {
                icon = "AUTOFABDATAOFF.PNG";
            }
            // Its caption matches the AUTO POINT UPDATE entry, but its Name, AUTO UPDATE, is
            // different, so lookups by Name tell the two toggles apart.
            AddButtonToPulldown("AUTO UPDATE", "AUTO UPDATE", icon, typeof(AutoVMDataCommand).FullName, "VM DATA", "AUTOMATICALLY UPDATE VM PARAMETERS");
            AddSeparatorToPulldown("VM DATA");
            AddButtonToPulldown("UPDATE SELECTED", "UPDATE SELECTED", null, typeof(UpdateSelectedCommand).FullName, "VM DATA", "UPDATE VM PARAMETERS FOR SELECTED MEP ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● PRESELECT MEP ELEMENTS TO BE UPDATED");
            AddButtonToPulldown("UPDATE WORKSET", "UPDATE WORKSET", null, typeof(UpdateWorksetCommand).FullName, "VM DATA", "UPDATE VM PARAMETERS FOR ALL MEP ELEMENTS IN THE CURRENT WORKSET");
            AddButtonToPulldown("UPDATE ALL", "UPDATE ALL", null, typeof(UpdateAllCommand).FullName, "VM DATA", "UPDATE VM PARAMETERS FOR ALL MEP ELEMENTS");
            AddSeparatorToPulldown("VM DATA");
            AddButtonToPulldown("PURGE PARAMETER", "PURGE PARAMETER", null, typeof(PurgeParameterCommand).FullName, "VM DATA", "PURGE SELECTED PARAMETER");
            // Here too the Name, PURGE VM POINTS, is shorter than the caption, and lookups use the
            // Name.
            AddButtonToPulldown("PURGE VM POINTS", "PURGE VM POINT PARAMETERS", null, typeof(PurgeVMXYZCommand).FullName, "VM DATA", "PURGE ALL VM POINT PARAMETERS");
            AddButtonToPulldown("PURGE VM", "PURGE VM PARAMETERS", null, typeof(PurgeVMCommand).FullName, "VM DATA", "PURGE ALL VM PARAMETERS");

            // SETTINGS holds four toggle-style entries and a shortcuts entry, each toggle getting
            // its icon from a saved setting.
            AddPulldownButton("SETTINGS", "SETTINGS", "SETTINGS.PNG", "VM SETTINGS");
            icon = "PROPERTIESON.PNG";
            if (!WELVANOR.Properties.Settings.Default.ItemPropertiesSetting)
            {
                icon = "PROPERTIESOFF.PNG";
            }
            AddButtonToPulldown("PROPERTIES", "PROPERTIES", icon, typeof(ItemPropertiesCommand).FullName, "SETTINGS", "VIEW/EDIT/FILTER FABRICATION DATA FOR SELECTED ELEMENTS");
            // The attacher tooltip lists what each arrow colour and the sphere mean.
            icon = "ATTACHERON.PNG";
            if (!WELVANOR.Properties.Settings.Default.AttacherSetting)
            {
                icon = "ATTACHEROFF.PNG";
            }
            AddButtonToPulldown("ATTACHER", "ATTACHER", icon, typeof(AttacherCommand).FullName, "SETTINGS", "DISPLAY ATTACHER ARROWS FOR SELECTED ELEMENTS" +
                Environment.NewLine + Environment.NewLine + "● GRAY SPHERE = C1" +
                Environment.NewLine + "● RED ARROW = WIDTH VECTOR" +
                Environment.NewLine + "● GREEN ARROW = HEIGHT VECTOR" +
                Environment.NewLine + "● BLUE ARROW = LENGTH VECTOR");
            icon = "AUTOSEGMENTON.PNG";
            if (!WELVANOR.Properties.Settings.Default.AutoSegmentSetting)
            {
                icon = "AUTOSEGMENTOFF.PNG";
            }
            AddButtonToPulldown("AUTO OPTIMIZE", "AUTO OPTIMIZE", icon, typeof(AutoSegmentCommand).FullName, "SETTINGS", "AUTOMATICALLY OPTIMIZE FABRICATION STRAIGHTS");
            // The off image is the default and is switched to on only inside the branch below,
            // when the saved setting asks for the panel on the Modify tab.
            icon = "MODIFYTABOFF.PNG";
            if (WELVANOR.Properties.Settings.Default.ModifyTabSetting)
            {
                // This drops to the Autodesk.Windows ribbon layer, where tabs are found by
                // properties: the tab created above is matched by AutomationName equal to
                // ProductShortName, and the built-in Modify tab by its Id.
                RibbonTab tab = ComponentManager.Ribbon.Tabs.Where(x => x.AutomationName == VMREVIT.ProductShortName).FirstOrDefault();
                RibbonTab modify = ComponentManager.Ribbon.Tabs.Where(x => x.Id == "Modify").FirstOrDefault();
                // Acts only when the Modify tab is found. The panel taken from this tab is the
                // first one in its list; in this method that is the panel created above, the only
                // one added to the tab here.
                if (modify != null)
                {
                    // The panel object is added to the Modify tab's panel collection, so the items
                    // built above are also reachable from that tab.
                    modify.Panels.Add(tab.Panels.FirstOrDefault());
                }
                // The on image is chosen whenever the setting is true, even when the Modify tab
                // was not found and nothing was added.
                icon = "MODIFYTABON.PNG";
            }
            AddButtonToPulldown("MODIFY TAB", "MODIFY TAB", icon, typeof(ModifyTabCommand).FullName, "SETTINGS", "SHOW VM PANEL ON MODIFY TAB");
            // The shortcuts entry always uses the same image because it is not a toggle.
            AddButtonToPulldown("VM SHORTCUTS", "VM SHORTCUTS", "SHORTCUTS.PNG", typeof(ShortcutsCommand).FullName, "SETTINGS", "IMPORT VM KEYBOARD SHORTCUTS");
            // Runs last, after all twelve CUSTOM TAG buttons exist; called any earlier, the prefix
            // search would miss them. It leaves them hidden until LoadCustomTagButtons relabels
            // and reveals them.
            HideCustomTagButtons();
        }
    }
}
