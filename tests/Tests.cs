/*
 * Two xUnit suites share one global program state. Jobs serializes a small user profile from
 * anonymous objects into a Host, drives it with text commands such as click, drag, hold, drop,
 * call and frames, and then reads components by path and the shared UserProfile.currentUser. Rules
 * builds data objects directly and checks snapshot lookup, label strings, gear pivots and
 * triangulation without a host. Application.lastURL, BuildConfig.current, Engine.Roots and the
 * current user are static, so test parallelization is turned off at assembly level.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Data;
using Data.Config;
using Data.Json;
using Data.User;
using UserInterface.Dialogs;
using UserInterface.Facility;
using UserInterface.Facility.Timeline;
using UserInterface.Generic;
using UserInterface.Tab;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program as the example host joins it, signed in with a small user made here.</summary>
public class Jobs
{
    /// <summary>
    /// Read once, so every snapshot date and every date assertion in this class counts days from
    /// the same midnight.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;
    const string Plan = "Canvas/FloorPlan/Entities/#0";
    const string Folder = "Canvas/FacilityList/ListBoxItem_Facility_Folder";

    /// <summary>
    /// The anonymous {x, y} object serializes to the same JSON shape as a vector field in the
    /// profile.
    /// </summary>
    static object V(float x, float y) => new { x, y };
    /// <summary>
    /// Corners run counterclockwise from the origin. For example, Box(100, 60) gives (0,0),
    /// (100,0), (100,60), (0,60), and the hangar test reads that back as a 100 by 60 sizeDelta.
    /// </summary>
    static object[] Box(float w, float h) => new[] { V(0, 0), V(w, 0), V(w, h), V(0, h) };
    /// <summary>
    /// The date is Today plus the given days at midnight. Time in and time out stay null unless
    /// given, and facility 0 is used below for an aircraft that has left.
    /// </summary>
    static object Snap(int days, uint facility, float x, float y, DateTime? timeIn = null, DateTime? timeOut = null) =>
        new { date = Today.AddDays(days), facilityID = facility, position = V(x, y), rotation = 0f, TimeIn = timeIn, TimeOut = timeOut };
    /// <summary>
    /// The make name is "Make" followed by the model name, which the label test expects as
    /// "MakeM2\nM2". Every model gets the same 24 by 12 outline, so two aircraft cover 576 square
    /// units.
    /// </summary>
    static object Model(string name, float nose, float main, bool gear) => new
    {
        modelName = name, make = new { makeName = "Make" + name }, hasLandingGear = gear,
        noseGear = V(nose, 0), leftMainGear = V(main, -2), vertices = Box(24, 12)
    };

    /// <summary>Hangar 1 (locked) holds T1 until it moves to hangar 2 in three days, T2 until it leaves tomorrow, and two obstacles.</summary>
    static Host Start(bool write = true, bool timeline = false) => new Host(JsonConvert.SerializeObject(new
    {
        userPrefs = new
        {
            labelTagline1 = 0, labelTagline2 = 1, labelTagline3 = 2,
            statusCategories = new { _1 = new { name = "Open", backgroundColor = new Color(0, 1, 0) }, _2 = new { name = "Shut", backgroundColor = new Color(1, 0, 0) } }
        },
        writeAccess = write ? new[] { "Facilities", "Obstacles" } : new string[0],
        permissions = timeline ? new[] { "Hangar4caster" } : new string[0],
        facilities = new object[]
        {
            new { id = 1, nameA = "A", nameB = "One", isLocked = true, vertices = Box(100, 60) },
            new { id = 2, nameA = "B", nameB = "Two", vertices = Box(80, 80) }
        },
        aircraft = new object[]
        {
            new { id = 1, tail = "T1", notes = "n", aircraftModel = Model("M1", 20, 8, true),
                  Snapshots = new[] { Snap(-2, 1, -20, 0, Today.AddDays(-2).AddHours(8)), Snap(3, 2, 0, 0, Today.AddDays(3).AddHours(10)) } },
            new { id = 2, tail = "T2", aircraftModel = Model("M2", 4, 16, false),
                  Snapshots = new[] { Snap(-1, 1, 20, 10, Today.AddDays(-1).AddHours(9)), Snap(1, 0, 0, 0, null, Today.AddDays(1).AddHours(14)) } }
        },
        obstacles = new object[]
        {
            new { id = 1, description = "Column", status = 1, obstacleType = new { id = 8, name = "Structure" }, vertices = Box(8, 8), Snapshots = new[] { Snap(-5, 1, 30, -20) } },
            new { id = 2, description = "Cart", status = 2, isLocked = true, obstacleType = new { id = 3, name = "Equipment" }, vertices = Box(10, 6), Snapshots = new[] { Snap(-5, 1, -30, -20) } }
        }
    }).Replace("\"_", "\""));

    /// <summary>
    /// Sets the timeline's date, turning to the date's year first (its setter keeps the viewed year),
    /// then runs a frame, so the days of the month it left are gone.
    /// </summary>
    static TimelineController Show(Host host, DateTime date)
    {
        var timeline = Get<TimelineController>(host, "Canvas/Timeline");
        // The year argument is an offset from this year, so a date one year ahead passes 1. Dates
        // in this year skip the call.
        if (date.Year != Today.Year)
            timeline.onSelect_Year(date.Year - Today.Year);
        timeline.selectedDate = date;
        host.Run("frames 1");
        return timeline;
    }

    static T Get<T>(Host host, string path) => host.Find(path).GetComponent<T>();
    /// <summary>
    /// A null result and an InvalidOperationException from Find both count as absent, which lets
    /// tests assert that a closed dialog is gone.
    /// </summary>
    static bool Has(Host host, string path) { try { return host.Find(path) != null; } catch (InvalidOperationException) { return false; } }

    [Fact]
    public void LinkButtonOpensItsUrl()
    {
        // Application.lastURL is static and shared across tests, so the assertion relies on this
        // click being the last one to set it.
        Start().Run("click Canvas/LinkButton");
        Assert.Equal("https://example.org/help", Application.lastURL);
    }

    [Fact]
    public void TextLinkOpensTheLinkUnderThePointerOnly()
    {
        Host host = Start();
        host.Run("click Canvas/LinkText");
        // A plain click on the text expects no link to be opened at all.
        Assert.Null(Application.lastURL);
        // With the extra arguments the click lands on the forum link rather than on plain text.
        host.Run("click Canvas/LinkText 1 60 0");
        Assert.Equal("https://example.org/forum", Application.lastURL);
    }

    [Fact]
    public void HoldButtonFiresOnceAfterASecondUnlessMoved()
    {
        Host host = Start();
        // Output is redirected into a StringWriter so the "held" line the button prints can be
        // counted.
        var output = new StringWriter();
        host.output = output;
        // 0.8 seconds is shorter than the one-second hold, so nothing fires.
        host.Run("hold Canvas/HoldButton 0.8");
        // This hold lasts long enough, but it moves by 12, 0 during the hold, which cancels it.
        host.Run("hold Canvas/HoldButton 1.6 12 0");
        Assert.DoesNotContain("held", output.ToString());
        host.Run("hold Canvas/HoldButton 3");
        // A 3-second hold must print exactly one "held" line, not one per elapsed second.
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("held"));
    }

    [Fact]
    public void FolderListsItsFacilitiesHiddenOpensAndTakesDrops()
    {
        Host host = Start();
        var folder = Get<ListBoxItem_Facility_Folder>(host, Folder);
        // Items take the facilities' nameA values in profile order.
        Assert.Equal(new[] { "A", "B" }, folder.m_FacilityItems.Select(i => i.label));
        Assert.All(folder.m_FacilityItems, i => Assert.False(i.gameObject.activeSelf));
        host.Run("click " + Folder + "/Arrow");
        Assert.All(folder.m_FacilityItems, i => Assert.True(i.gameObject.activeSelf));
        // An open folder turns its arrow to 270 degrees, and Collapse later turns it back to 0.
        Assert.Equal(270f, host.Find(Folder + "/Arrow").transform.localEulerAngles.z);
        host.Run("drop Canvas/FacilityList/Unfiled " + Folder);
        // After the Unfiled entry is dropped in, the label counts three items.
        Assert.Equal("Facilities (3)", folder.labelText.text);
        // The dropped entry stays in the list at sibling index 1.
        Assert.Equal(1, host.Find("Canvas/FacilityList/Unfiled").transform.GetSiblingIndex());
    }

    [Fact]
    public void FolderReturnsUndroppedItemsRemovesSortsAndCollapses()
    {
        Host host = Start();
        var folder = Get<ListBoxItem_Facility_Folder>(host, Folder);
        host.Run("click " + Folder + "/Arrow");
        // The first facility item is dropped on the timeline instead of the folder, so it returns
        // to the list instead of staying filed.
        host.Run("drop Canvas/FacilityList/#1 Canvas/Timeline");
        Assert.Equal("FacilityList", folder.m_FacilityItems[0].transform.parent.name);
        Assert.Equal(1, folder.m_FacilityItems[0].transform.GetSiblingIndex());
        // With an item taken out, the label drops its count.
        Assert.Equal("Facilities", folder.labelText.text);
        // The call command invokes RemoveModel with facility id 2, which removes item "B".
        host.Run("call " + Folder + " RemoveModel 2");
        Assert.Equal(new[] { "A" }, folder.m_FacilityItems.Select(i => i.label));
        // The folder is moved to the end first, so SortToTop has to move it back to the front.
        host.Find(Folder).transform.SetAsLastSibling();
        host.Run("call " + Folder + " SortToTop");
        Assert.Equal(new[] { "ListBoxItem_Facility_Folder", "ListBoxItem_Facility", "Unfiled" },
            host.Find("Canvas/FacilityList").transform.Cast<Transform>().Select(t => t.name));
        host.Run("call " + Folder + " Collapse");
        Assert.False(folder.m_FacilityItems[0].gameObject.activeSelf);
        Assert.Equal(0f, host.Find(Folder + "/Arrow").transform.localEulerAngles.z);
    }

    [Fact]
    public void AircraftLabelsFollowThePrefsAndTheDetailsDialogRefreshesThem()
    {
        Host host = Start();
        // Labels are rich text, with the tail number underlined.
        Assert.Equal("<u>T1</u>", Get<TMPro.TextMeshProUGUI>(host, "Canvas/FloorPlan/Labels/#3").text);
        Assert.Equal("MakeM2\nM2", Get<TMPro.TextMeshProUGUI>(host, Plan + "/T2/MakeModel").text);
        host.Run("click " + Plan + "/T2 2");
        Assert.Contains("Tail Number: T2", Get<Text>(host, "Canvas/FloorPlan/AircraftDetailsDialog/Message").text);
        // The note is edited straight on the shared profile while the dialog is open, so closing
        // it has a changed aircraft to refresh from.
        UserProfile.currentUser.aircraft[1].notes = "new note";
        host.Run("click Canvas/FloorPlan/AircraftDetailsDialog/Close");
        Assert.False(Has(host, "Canvas/FloorPlan/AircraftDetailsDialog"));
        Assert.Equal("<u>T2</u>", Get<TMPro.TextMeshProUGUI>(host, "Canvas/FloorPlan/Labels/#4").text);
    }

    [Fact]
    public void TowHandleTurnsTheAircraftAndSavesTheDaysPose()
    {
        Host host = Start();
        // The tow handle only shows once the aircraft is selected by the click below.
        Assert.False(host.Find(Plan + "/T1/TruTow").activeSelf);
        host.Run("click " + Plan + "/T1");
        bool changed = false;
        // The callback is hooked after selection, so only the drag can set the flag.
        Get<AircraftView>(host, Plan + "/T1").onChangedEntityCB += view => changed = true;
        host.Run("drag " + Plan + "/T1/TruTow 20 20 10");
        Assert.True(changed);
        RectTransform pose = host.Find(Plan + "/T1").transform;
        // T1 only had snapshots two days ago and three days ahead, so this snapshot for Today was
        // written by the drag.
        UserEntitySnapshot saved = UserProfile.currentUser.aircraft[0].GetSnapshot(Today);
        Assert.InRange(pose.localEulerAngles.z, 1f, 90f);
        Assert.Equal(Today, saved.date);
        Assert.Equal(pose.localEulerAngles.z, saved.rotation);
        Assert.Equal((Vector2)pose.anchoredPosition, saved.position);
        // Towing changes the pose but keeps the aircraft in hangar 1.
        Assert.Equal(1u, saved.facilityID);
        // Towed straight ahead of its nose, the aircraft moves along it without turning.
        UserProfile.currentUser.aircraft[0].SetSnapshot(Today, 1, new Vector2(-20, 0), 45f);
        Show(host, Today);
        host.Run("drag " + Plan + "/T1/TruTow 20 20 10");
        Assert.Equal(45f, pose.localEulerAngles.z, 3);
        Assert.InRange(pose.anchoredPosition.y, 5f, 20f);
        // Moving along its 45-degree nose line from (-20, 0) keeps y equal to x + 20. For example,
        // y = 10 means x = -10.
        Assert.Equal(pose.anchoredPosition.y, pose.anchoredPosition.x + 20f, 3);
    }

    [Fact]
    public void HangarViewColoursDragsAndOpensItsDialog()
    {
        Host host = Start();
        RectTransform hangar = host.Find(Plan).transform;
        Assert.Equal(new Vector2(100, 60), hangar.sizeDelta);
        // Hangar 1 is locked in the profile, so its lock outline is drawn.
        Assert.True(Get<LineRendererUI>(host, Plan + "/LockOutline").enabled);
        host.Run("click " + Plan);
        // Cyan is the selected colour, and the obstacle test checks the same colour.
        Assert.Equal(new Color(0, 1, 1), Get<FacilityRenderer>(host, Plan + "/Floor").color);
        host.Run("drag " + Plan + " 10 5");
        // The drag is saved as today's snapshot position of the first facility.
        Assert.Equal(new Vector2(10, 5), UserProfile.currentUser.facilities[0].GetSnapshot(Today).position);
        host.Run("click " + Plan + " 2");
        Text message = Get<Text>(host, "Canvas/FloorPlan/FacilityEfficiencyDialog/Message");
        // Each aircraft outline is 24 by 12, or 288 square units. Two make 576, and 576 out of the
        // hangar's 6000 is 9.6%.
        Assert.Contains(Today.ToString("MM/dd/yy") + ": 2 aircraft cover 9.6%", message.text);
        Show(host, Today.AddDays(5));
        // Five days on, T1 has moved to hangar 2 on day three and T2 left tomorrow with facility
        // 0, so the open dialog reports nothing.
        Assert.Contains(": 0 aircraft cover 0.0%", message.text);
        host.Run("click Canvas/FloorPlan/FacilityEfficiencyDialog/Select");
        // Select builds a new hangar view, so the transform at the same path is a different
        // object.
        Assert.NotSame(hangar, host.Find(Plan).transform);
    }

    [Fact]
    public void WithoutWriteAccessHangarsStayAndDialogsGiveWayToInfo()
    {
        Host host = Start(write: false);
        host.Run("drag " + Plan + " 10 5");
        // Without write access the drag leaves the hangar at the origin.
        Assert.Equal(Vector2.zero, (Vector2)host.Find(Plan).transform.anchoredPosition);
        host.Run("click " + Plan + " 2");
        host.Run("click " + Plan + "/Column 2");
        // One info dialog comes from the hangar and one from the obstacle, and each stands as its
        // own root.
        Assert.Equal(2, Engine.Roots().Count(r => r.name == "InfoDialog"));
        Assert.Contains(AppConstants.infoPrefix + "You need write-access to open obstacle details.",
            Engine.Roots().Select(r => r.transform.GetComponentInChildren<Text>().text));
        // The HUD flag is shared build state, so it is restored right after the click and before
        // the assertion.
        BuildConfig.current.aircraftHUDEnabled = false;
        host.Run("click " + Plan + "/T1 2");
        BuildConfig.current.aircraftHUDEnabled = true;
        Assert.False(Has(host, "Canvas/FloorPlan/AircraftDetailsDialog"));
    }

    [Fact]
    public void ObstacleViewColoursFromItsStatusAndOpensItsDetails()
    {
        Host host = Start();
        // Column has status 1, whose category colour is green. It is not locked, so it shows an
        // outline and no lock fill.
        Assert.Equal(new Color(0, 1, 0), Get<PolygonRenderer>(host, Plan + "/Column/Shape").color);
        Assert.True(Get<LineRendererUI>(host, Plan + "/Column/Outline").enabled);
        Assert.False(Get<PolygonRenderer>(host, Plan + "/Column/LockFill").enabled);
        // The locked Cart shows the locked colour in its shape, and its status colour, red for
        // "Shut", moves into the lock fill.
        Assert.Equal(AppConstants.lockedColor, Get<PolygonRenderer>(host, Plan + "/Cart/Shape").color);
        Assert.Equal(new Color(1, 0, 0), Get<PolygonRenderer>(host, Plan + "/Cart/LockFill").color);
        Assert.False(Get<LineRendererUI>(host, Plan + "/Cart/Outline").enabled);
        host.Run("click " + Plan + "/Column");
        Assert.Equal(new Color(0, 1, 1), Get<PolygonRenderer>(host, Plan + "/Column/Shape").color);
        host.Run("click " + Plan + "/Cart 2");
        // The message joins the description, type name, status name, and the facility's two name
        // parts.
        Assert.Equal("Cart\nType: Equipment\nStatus: Shut\nFacility: A One", Get<Text>(host, "Canvas/FloorPlan/ObstacleDetailsDialog/Message").text);
        RectTransform hangar = host.Find(Plan).transform;
        host.Run("click Canvas/FloorPlan/ObstacleDetailsDialog/Select");
        Assert.NotSame(hangar, host.Find(Plan).transform);
    }

    /// <summary>
    /// Returns the colour of the Image on the cell at the path, which marks whether a timeline cell
    /// has a change.
    /// </summary>
    static Color Background(Host host, string path) => Get<Image>(host, path).color;

    [Fact]
    public void TimelineMarksMovesAndOpensOnlyWithThePermission()
    {
        Host locked = Start();
        DateTime before = Get<TimelineController>(locked, "Canvas/Timeline").selectedDate;
        // Without the "Hangar4caster" permission, clicking an hour leaves the selected date
        // unchanged.
        locked.Run("click Canvas/Timeline/Hours/#3");
        Assert.Equal(before, Get<TimelineController>(locked, "Canvas/Timeline").selectedDate);

        Host host = Start(timeline: true);
        DateTime tomorrow = Today.AddDays(1);
        TimelineController timeline = Show(host, tomorrow);
        // Cells with a change on the shown date use this red, and other cells use the light grey
        // below.
        var changed = new Color(192f / 255f, 0, 0);
        var plain = new Color(224f / 255f, 224f / 255f, 224f / 255f);
        Assert.Equal(changed, Background(host, "Canvas/Timeline/Months/" + tomorrow.ToString("MMM")));
        Assert.Equal(changed, Background(host, "Canvas/Timeline/Days/#" + (tomorrow.Day - 1)));
        // T2's snapshot for tomorrow has its time out at 14:00, and the marked hour cell is #15
        // while #14 stays plain.
        Assert.Equal(changed, Background(host, "Canvas/Timeline/Hours/#15"));
        Assert.Equal(plain, Background(host, "Canvas/Timeline/Hours/#14"));
        host.Run("click Canvas/Timeline/Hours/#3");
        // Clicking hour cell #3 keeps the shown day and sets the time to 03:00.
        Assert.Equal(tomorrow.AddHours(3), timeline.selectedDate);
        DateTime reset = DateTime.MinValue;
        timeline.onResetClickedCB += date => reset = date;
        host.Run("click Canvas/Timeline/Reset");
        // The reset callback gets the date that was selected before the reset.
        Assert.Equal(tomorrow.AddHours(3), reset);
        Assert.Equal(Today, timeline.selectedDate.Date);
        // Today's month picked from a shorter month, and today's day picked from another day, select today at this hour.
        DateTime now = Today.AddHours(DateTime.Now.Hour);
        // February, the shortest month, is picked first, so turning back to today's month must
        // still end on today.
        timeline.OnSelect_Month(2);
        timeline.OnSelect_Month(Today.Month);
        Assert.Equal(now, timeline.selectedDate);
        // The view moves to another day of this month: the 2nd when today is the 1st, otherwise
        // yesterday.
        Show(host, Today.AddDays(Today.Day == 1 ? 1 : -1));
        host.Run("click Canvas/Timeline/Days/#" + (Today.Day - 1));
        Assert.Equal(now, timeline.selectedDate);
        // Shown again after a later year was picked, the timeline is back at this year.
        host.Run("click Canvas/Timeline/Years/Y1");
        timeline.gameObject.SetActive(false);
        timeline.gameObject.SetActive(true);
        Assert.True(Get<Toggle>(host, "Canvas/Timeline/Years/Y0").isOn);
        // Months before today's month in this year are expected to be disabled, so the check only
        // runs when January is in the past.
        if (Today.Month > 1)
            Assert.False(host.Find("Canvas/Timeline/Months/Jan").GetComponent<Toggle>().interactable);
    }

    [Fact]
    public void OnlyOnToggleCannotBeClickedOff()
    {
        Host host = Start();
        host.Run("click Canvas/OnlyOn");
        // The second click would switch an ordinary toggle off.
        host.Run("click Canvas/OnlyOn");
        Assert.True(Get<Toggle>(host, "Canvas/OnlyOn").isOn);
    }

    [Fact]
    public void PolygonRendererFitsAndCentresInItsRect()
    {
        var go = new GameObject("Polygon");
        go.transform.sizeDelta = new Vector2(300, 200);
        var polygon = go.AddComponent<PolygonRenderer>();
        polygon.fitToRect = true;
        // The 4 by 2 rectangle is split into two triangles by six indices.
        polygon.Initialize(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 2), new Vector2(0, 2) }, new[] { 0, 1, 2, 2, 3, 0 }, new Vector2[4], null);
        // The rectangle keeps its 2 to 1 ratio as 200 by 100 and is centred on the rect's origin.
        Assert.Equal(new Vector2[] { new(-100, -50), new(100, -50), new(100, 50), new(-100, 50) }, polygon.mesh.vertices.Select(v => (Vector2)v.position));
        Assert.Equal(6, polygon.mesh.indices.Count);
    }

    [Fact]
    public void StartShowsTheFirstHangarAndADateChangeMovesEveryView()
    {
        Host host = Start();
        // The first hangar's view is named from its two name parts.
        Assert.Equal("A One", host.Find(Plan).name);
        // The floor and lock outline come first, then the obstacles, then the aircraft, each in
        // profile order.
        Assert.Equal(new[] { "Floor", "LockOutline", "Column", "Cart", "T1", "T2" }, host.Find(Plan).transform.Cast<Transform>().Select(t => t.name));
        // T1's position comes from its snapshot two days ago, the latest one before today.
        Assert.Equal(new Vector2(-20, 0), (Vector2)host.Find(Plan + "/T1").transform.anchoredPosition);
        Assert.True(host.Find(Plan + "/T2").activeSelf);
        Show(host, Today.AddDays(3));
        // Three days on, T1 is in hangar 2 and T2 has left with facility 0, so neither shows here,
        // and T2's label is hidden as well.
        Assert.False(host.Find(Plan + "/T1").activeSelf);
        Assert.False(host.Find(Plan + "/T2").activeSelf);
        Assert.False(host.Find("Canvas/FloorPlan/Labels/#4").activeSelf);
        // The hidden T1 view still takes its day-three position of (0, 0).
        Assert.Equal(new Vector2(0, 0), (Vector2)host.Find(Plan + "/T1").transform.anchoredPosition);
    }
}

/// <summary>The data rules that the views and the timeline rest on.</summary>
public class Rules
{
    /// <summary>
    /// Builds an aircraft with an empty model and the given snapshots in the given order.
    /// </summary>
    static UserAircraft Aircraft(params UserEntitySnapshot[] snapshots) => new UserAircraft
    {
        tail = "T", aircraftModel = new AircraftModel(), Snapshots = snapshots.ToList()
    };

    [Fact]
    public void LabelDatesFallBackToTheSnapshotBeforeAndFailEmpty()
    {
        var day = new DateTime(2026, 3, 1);
        UserAircraft one = Aircraft(new UserEntitySnapshot { date = day });
        // The only snapshot has no time out, so the string is empty.
        Assert.Equal("", AircraftView.RetrieveLabelString((int)AircraftView.LabelData.Time_Out, one));
        // An index outside the label kinds also yields an empty string.
        Assert.Equal("", AircraftView.RetrieveLabelString(99, one));
        UserAircraft two = Aircraft(new UserEntitySnapshot { date = day, TimeIn = day.AddHours(7.5) }, new UserEntitySnapshot { date = day.AddDays(4) });
        // Dates use the MM/dd/yy format, and 7.5 hours prints as 07:30.
        Assert.Equal("03/01/26", AircraftView.RetrieveLabelString((int)AircraftView.LabelData.Date_In, two));
        Assert.Equal("07:30", AircraftView.RetrieveLabelString((int)AircraftView.LabelData.Time_In, two));
    }

    [Fact]
    public void SnapshotsGoByDayAndStayInDateOrder()
    {
        var day = new DateTime(2026, 3, 10);
        UserAircraft a = Aircraft(new UserEntitySnapshot { date = day, facilityID = 4 }, new UserEntitySnapshot { date = day.AddDays(10), facilityID = 5 });
        // Before the first snapshot the aircraft is in no facility, shown as 0.
        Assert.Equal(0u, a.GetFacilityID(day.AddDays(-1)));
        // One hour before day ten, the first snapshot still applies.
        Assert.Equal(4u, a.GetFacilityID(day.AddDays(9).AddHours(23)));
        // A time on an existing snapshot's day replaces that snapshot, so the count stays at two.
        a.SetSnapshot(day.AddHours(15), 6, new Vector2(1, 2), 30f);
        Assert.Equal(2, a.Snapshots.Count);
        Assert.Equal(6u, a.GetFacilityID(day));
        a.SetSnapshot(day.AddDays(5).AddHours(3), 7, Vector2.zero, 0f);
        // A new day between two snapshots is inserted in date order, at its midnight, with no time
        // in carried over.
        Assert.Equal(new[] { 6u, 7u, 5u }, a.Snapshots.Select(s => s.facilityID));
        Assert.Equal(day.AddDays(5), a.Snapshots[1].date);
        Assert.Null(a.Snapshots[1].TimeIn);
    }

    [Fact]
    public void PivotLiesOnTheSideTheNoseTurnsTo()
    {
        var box = new[] { new Vector2(0, -6), new Vector2(24, -6), new Vector2(24, 6), new Vector2(0, 6) }.ToList();
        var right = new AircraftModel { noseGear = new Vector2(20, 0), leftMainGear = new Vector2(8, -2), vertices = box };
        var left = new AircraftModel { noseGear = new Vector2(4, 0), leftMainGear = new Vector2(16, -2), vertices = box };
        // The pivot's x lies at the main gear, 8 of the 24 units of length.
        Assert.Equal(8f / 24f, right.GetPivot(45f).x, 4);
        // y is a fraction of the 12-unit height, so 1.5 lies 12 units to one side of the middle,
        // outside the outline.
        Assert.Equal(0.5f + 1f, right.GetPivot(45f).y, 4);
        // With the nose gear behind the main gear, or with the angle negated, the pivot moves to
        // the other side.
        Assert.Equal(0.5f - 1f, left.GetPivot(45f).y, 4);
        Assert.Equal(0.5f - 1f, right.GetPivot(-45f).y, 4);
        // (8, 0) is the nose gear at x = 20 measured from the outline's centre at x = 12.
        Assert.Equal(new Vector2(8, 0), right.noseGearPosition);
    }

    [Fact]
    public void ConcaveOutlinesTriangulateInsideOnly()
    {
        // The L shape is a 20 by 20 square with a 10 by 10 notch cut out, so its area is 300.
        var l = new UserFacility { vertices = new[] { new Vector2(0, 0), new Vector2(20, 0), new Vector2(20, 10), new Vector2(10, 10), new Vector2(10, 20), new Vector2(0, 20) }.ToList() };
        int[] t = l.GetTriangles();
        Vector2[] v = l.GetVertices();
        // Six vertices give four triangles, or twelve indices.
        Assert.Equal(12, t.Length);
        float area = 0f;
        for (int i = 0; i < t.Length; i += 3)
            area += Math.Abs((v[t[i + 1]].x - v[t[i]].x) * (v[t[i + 2]].y - v[t[i]].y) - (v[t[i + 1]].y - v[t[i]].y) * (v[t[i + 2]].x - v[t[i]].x)) / 2f;
        // A triangle covering the notch would push the sum above 300, so this total shows every
        // triangle lies inside the shape.
        Assert.Equal(300f, area, 3);
        Assert.Equal(300f, l.GetArea(), 3);
    }
}
