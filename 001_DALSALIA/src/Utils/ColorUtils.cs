/*
 * Gives each distinct course code in a schedule list a color from a fixed palette of 30 hex
 * strings, by order of first appearance, and returns new CourseSchedule objects carrying that
 * color. It also maps a few lowercase color names to fixed hex strings for UI and schedule use.
 * The palette ColorList and the code list are static and shared by every caller. AddToColorList
 * clears and refills the palette, and each of the three lookup methods calls it on every
 * invocation. AddColor also clears the code list at the start of each call.
 */
using DALSALIA.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALSALIA.Utils
{
    public class ColorUtils
    {
        /// <summary>
        /// Palette from name to hex. AddColor picks entries by position, not by name, so the order
        /// of the Add calls below decides which color a course gets.
        /// </summary>
        public static Dictionary<string, string> ColorList = new Dictionary<string, string>();
        /// <summary>
        /// Distinct codes in the order first seen during the latest AddColor call; a code's index
        /// here is its palette position.
        /// </summary>
        private static List<string> courseList = new List<string>();

        /// <summary>
        /// Example: codes A, B, A get indices 0, 1, 0, so the colors are #4daf54, #fdbe2d, #4daf54.
        /// Empty input returns an empty list. The palette has 30 entries, so a 31st distinct code
        /// gives index 30 and the list indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public static IEnumerable<CourseSchedule> AddColor(IEnumerable<CourseSchedule> schedules)
        {
            var list = new List<CourseSchedule>();
            var allItems = schedules.ToList();

            // Refills the palette so the positional lookup below sees all 30 entries.
            AddToColorList();

            // Clearing makes colors depend only on this call's input, so a course can get a
            // different color in another call where it appears in a different position.
            courseList.Clear();
            if (schedules.Any())
            {
                foreach (var item in schedules.ToList())
                {
                    if (!courseList.Contains(item.code))
                    {
                        courseList.Add(item.code);
                    }
                    // A new object is built instead of changing the input item; only the fields
                    // listed here are carried over.
                    var flatIt = new CourseSchedule
                    {
                        code = item.code,
                        roomId = item.roomId,
                        id = item.id,
                        description = item.description,
                        section = item.section,
                        startTime = item.startTime,
                        endTime = item.endTime,
                        dayCode = item.dayCode,
                        color = ColorList.ToList()[courseList.IndexOf(item.code)].Value
                    };
                    list.Add(flatIt);
                }
            }
            return list;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so the Clear is what lets this run on every
        /// call.
        /// </summary>
        public static void AddToColorList()
        {
            ColorList.Clear();
            ColorList.Add("Green", "#4daf54");
            ColorList.Add("Red-Orange", "#fdbe2d");
            ColorList.Add("Matte-Teal", "#00ACC1");
            ColorList.Add("Pink", "#e72266");
            ColorList.Add("Blue-Green", "#139889");
            ColorList.Add("Purple", "#644b9e");
            ColorList.Add("Grey", "#788F9C");
            ColorList.Add("Matte-Violet", "#C21E5C");
            ColorList.Add("Light-Red", "#f58967");
            ColorList.Add("Light-Pink", "#f06392");
            ColorList.Add("Blue", "#4692cf");
            ColorList.Add("Light-Purple", "#9175b5");
            ColorList.Add("Light-Green", "#81c785");
            ColorList.Add("Matte-Purple", "#682C90");
            ColorList.Add("Matte-Yellow", "#FDD837");
            ColorList.Add("Violet", "#8f4299");
            ColorList.Add("Ocean", "#31a7df");
            ColorList.Add("Purple2", "#4558a5");
            ColorList.Add("Matte-Lime", "#C0CA33");
            ColorList.Add("Matte-Pink", "#EC417A");
            ColorList.Add("Brown", "#785648");
            ColorList.Add("Light-Violet", "#c694c3");
            ColorList.Add("Light-Blue2", "#70b2e2");
            ColorList.Add("Light-Purple2", "#a1a8d5");
            ColorList.Add("Light-Blue", "#1cbdd4");
            ColorList.Add("Green2", "#8bc24f");
            ColorList.Add("Orange2", "#f8982d");
            ColorList.Add("Ocean2", "#84d2f6");
            ColorList.Add("Blue-Green2", "#5ac7da");
            ColorList.Add("Teal", "#80cbc4");
        }
        /// <summary>
        /// An empty or unknown name returns an empty string; the palette refill does not affect the
        /// result.
        /// </summary>
        public static string UiColor(string color = "")
        {
            AddToColorList();
            switch (color)
            {
                case "white":
                    return "#FFFFFF";
                case "dark-white":
                    return "#ecf0f1";
                case "gray":
                    return "#7f8c8d";
                case "black":
                    return "#000000";
                case "dark-gray":
                    return "#555555";
                case "yellow":
                    return "#f1c40f";
            }
            return "";
        }

        /// <summary>
        /// Names are matched case-sensitively; unknown names fall back to "#000".
        /// </summary>
        public static string ScheduleColor(string color)
        {
            AddToColorList();
            switch (color)
            {
                case "teal":
                    return "#16a085";
                case "green":
                    return "#27ae60";
                case "blue":
                    return "#2980b9";
                case "purple":
                    return "#8e44ad";
                case "orange":
                    return "#e67e22";
                case "yellow":
                    return "#f1c40f";
                case "red":
                    return "#c0392b";
                case "blue-green":
                    return "#1ABC9C";
                case "light-green":
                    return "#2FCC70";
                case "light-blue":
                    return "#3298DA";
                case "light-purple":
                    return "#9B59B5";
                case "light-red":
                    return "#E64C3B";
                case "light-orange":
                    return "#E67D20";
            }
            return "#000";
        }
    }
}
