/*
 * Holds the payloads the add-in writes out: a content package per Revit year (null for every year
 * here), and two XML texts for Revit's KeyboardShortcuts.xml. One XML text holds default Revit
 * shortcuts and the other holds this add-in's ribbon commands. In VM_SHORTCUTS, CONNECT MEP has
 * the id CustomCtrl_%CustomCtrl_%VM%VM%CONNECT%CONNECT, meaning tab VM, panel VM, pulldown CONNECT
 * and button CONNECT, typed as VMCN. DATABASE has no pulldown, so its id ends in VM%VM%DATABASE.
 * Because each id is built from the tab, panel and button names, renaming any of them leaves its
 * shortcut line matching nothing. The two "UPDATE SELECTED" items are told apart only by their
 * pulldowns, POINTS and VM DATA.
 */
namespace WELVANOR.Properties;

/// <summary>
/// Both XML constants are C# raw string literals. A raw literal drops the line break after its
/// opening quotes, so each text starts directly with the XML declaration. Its closing quotes sit at
/// column 0, so no indentation is stripped and every line lands in the file as written. Inside the
/// XML, "&amp;gt;" is the escape for "&gt;" in Paths, and "#" separates alternative keys for one
/// command, as in "VG#VV" or "CO#CC".
/// </summary>
public static class Resources
{
    // The Revit content projects (schedule and view templates) can't be built here, so none ships:
    // null is what ContentManager already takes as "no content for this year" and it then copies
    // nothing.
    public static byte[] VM_CONTENT_2022 => null;
    /// <summary>
    /// 2023 likewise yields null. Each year's getter is expression-bodied, so it is evaluated on
    /// every read and keeps no state; a year can be given content by changing only its getter.
    /// </summary>
    public static byte[] VM_CONTENT_2023 => null;
    public static byte[] VM_CONTENT_2024 => null;
    public static byte[] VM_CONTENT_2025 => null;
    /// <summary>
    /// 2026 is the last year listed here; for any Revit year without a property, this class offers
    /// nothing to read.
    /// </summary>
    public static byte[] VM_CONTENT_2026 => null;

    // Written as KeyboardShortcuts.xml when the user has none yet: a few of Revit's default
    // shortcuts.
    public const string REVIT_SHORTCUTS = """
<?xml version="1.0" encoding="utf-8"?>
<Shortcuts>
  <ShortcutItem CommandName="Move" CommandId="ID_EDIT_MOVE" Shortcuts="MV" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Copy" CommandId="ID_EDIT_MOVE_COPY" Shortcuts="CO#CC" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Rotate" CommandId="ID_EDIT_ROTATE" Shortcuts="RO" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Align" CommandId="ID_ALIGN" Shortcuts="AL" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Offset" CommandId="ID_OFFSET" Shortcuts="OF" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Mirror - Pick Axis" CommandId="ID_EDIT_MIRROR" Shortcuts="MM" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Trim/Extend to Corner" CommandId="ID_TRIM_EXTEND_CORNER" Shortcuts="TR" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Split Element" CommandId="ID_SPLIT" Shortcuts="SL" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Delete" CommandId="ID_BUTTON_DELETE" Shortcuts="DE" Paths="Modify&gt;Modify" />
  <ShortcutItem CommandName="Wall" CommandId="ID_OBJECTS_WALL" Shortcuts="WA" Paths="Architecture&gt;Architecture" />
  <ShortcutItem CommandName="Door" CommandId="ID_OBJECTS_DOOR" Shortcuts="DR" Paths="Architecture&gt;Architecture" />
  <ShortcutItem CommandName="Window" CommandId="ID_OBJECTS_WINDOW" Shortcuts="WN" Paths="Architecture&gt;Architecture" />
  <ShortcutItem CommandName="Component" CommandId="ID_OBJECTS_COMPONENT" Shortcuts="CM" Paths="Architecture&gt;Architecture" />
  <ShortcutItem CommandName="Aligned Dimension" CommandId="ID_ANNOTATIONS_DIMENSION_ALIGNED" Shortcuts="DI" Paths="Annotate&gt;Annotate" />
  <ShortcutItem CommandName="Visibility/Graphics" CommandId="ID_VIEW_CATEGORY_VISIBILITY" Shortcuts="VG#VV" Paths="View&gt;View" />
  <ShortcutItem CommandName="Thin Lines" CommandId="ID_THIN_LINES" Shortcuts="TL" Paths="View&gt;View" />
</Shortcuts>
""";

    // Merged into KeyboardShortcuts.xml. Revit names an external command on the ribbon
    // CustomCtrl_%CustomCtrl_%<tab>%<panel>%[<pulldown>%]<button name>; the tab and panel are
    // VMREVIT.ProductShortName.
    public const string VM_SHORTCUTS = """
<?xml version="1.0" encoding="utf-8"?>
<Shortcuts>
  <ShortcutItem CommandName="DB" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%DATABASE" Shortcuts="VMDB" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="FILTER" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%FILTER" Shortcuts="VMFI" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="QC" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%QC" Shortcuts="VMQC" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="MOVE MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%MODEL%MOVE MEP" Shortcuts="VMMV" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="COPY MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%MODEL%COPY MEP" Shortcuts="VMCO" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="ROTATE MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%MODEL%ROTATE MEP" Shortcuts="VMRO" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="ALIGN MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%MODEL%ALIGN MEP" Shortcuts="VMAL" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="SET MEP WORKPLANE" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%MODEL%SET MEP WORKPLANE" Shortcuts="VMWP" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="AUTO TAG" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%TAGS%AUTO TAG" Shortcuts="VMAT" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="SIZE TAG" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%TAGS%SIZE TAG" Shortcuts="VMST" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="ELEVATION TAG" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%TAGS%ELEVATION TAG" Shortcuts="VMET" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="NUMBER TAG" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%TAGS%NUMBER TAG" Shortcuts="VMNT" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="DIMENSION MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%TAGS%DIMENSION MEP" Shortcuts="VMDI" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="AUTO HANGER" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%HANGERS%AUTO HANGER" Shortcuts="VMAH" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="MANUAL HANGER" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%HANGERS%MANUAL HANGER" Shortcuts="VMMH" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="CONNECT MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%CONNECT%CONNECT" Shortcuts="VMCN" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="DISCONNECT MEP" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%CONNECT%DISCONNECT" Shortcuts="VMDC" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="ISOLATE ELEMENTS" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%VIEW%ISOLATE ELEMENTS" Shortcuts="VMIE" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="SHOW HIDDEN ELEMENTS" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%VIEW%SHOW HIDDEN ELEMENTS" Shortcuts="VMSH" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="CLEAR GRAPHIC OVERRIDES" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%VIEW%CLEAR GRAPHIC OVERRIDES" Shortcuts="VMCG" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="NUMBER  ITEMS" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%NUMBER%NUMBER ITEMS" Shortcuts="VMNI" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="CREATE PACKAGE" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%PACKAGE%CREATE PACKAGE" Shortcuts="VMCP" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="UPDATE SELECTED" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%POINTS%UPDATE SELECTED POINTS" Shortcuts="VMUP" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="UPDATE SELECTED" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%VM DATA%UPDATE SELECTED" Shortcuts="VMUD" Paths="VM&gt;VM" />
  <ShortcutItem CommandName="PROPERTIES" CommandId="CustomCtrl_%CustomCtrl_%VM%VM%SETTINGS%PROPERTIES" Shortcuts="VMPR" Paths="VM&gt;VM" />
</Shortcuts>
""";
}
