/*
 * Converts recurring-appointment data between Outlook's recurrence objects and iCalendar-style
 * text made of CRLF-ended lines: DTSTART, DTEND, RRULE and a VTIMEZONE block with DAYLIGHT and
 * STANDARD parts. BuildGoogleRecurData writes that text from an AppointmentItem. It asks
 * fnGetTransition for the machine's daylight-saving change dates and the two name switches for the
 * TZNAME abbreviations. LoadRecurrenceData reads text in the same line order, cutting off one line
 * at a time, and leaves its results in the public fields, which callers read once it returns true.
 * Both methods log through RegInfo, which Clear sets to null, so RegInfo has to be assigned after
 * Clear and before either call.
 */
using System;
using System.Globalization;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace OFSbasic
{
    /// <summary>
    /// A mutable holder: LoadRecurrenceData fills the public fields in place. A field keeps its
    /// earlier value when the text lacks the matching part, so an instance reused for several loads
    /// needs Clear between them.
    /// </summary>
    class clsRecurrence
    {

        /// <summary>
        /// The FREQ value of the RRULE, for example "WEEKLY" from "FREQ=WEEKLY;". It is set only
        /// when the value found is not empty.
        /// </summary>
        public string sFreq;
        /// <summary>
        /// The BYDAY list as written, for example "MO,WE,FR". It is left unchanged when the rule
        /// has no BYDAY=.
        /// </summary>
        public string sDay;
        public string sTz;
        public string sTzId;
        /// <summary>
        /// The start date as MM-dd-yyyy text, built from the DTSTART value and parsed into dtStart
        /// at the end of LoadRecurrenceData.
        /// </summary>
        public string sStartDate;
        /// <summary>
        /// The start time as HH:mm:ss text. It is "00:00:00" when DTSTART holds a date without a
        /// time.
        /// </summary>
        public string sStartTime;
        /// <summary>
        /// The end date and time use the same formats as the start, are taken from DTEND and are
        /// parsed into dtEnd.
        /// </summary>
        public string sEndDate;
        public string sEndTime;
        /// <summary>
        /// The week-start day: the two letters after WKST=, such as "SU".
        /// </summary>
        public string sWkst;
        public int iTzoFrom;
        public int iTzoTo;
        public int iHour;
        public int iMin;
        public int iDLTzoFrom;
        public int iDLTzoTo;
        public string sDLTz;
        public int iDLHour;
        public int iDLMin;
        /// <summary>
        /// Parsed from sStartDate and sStartTime with the invariant culture.
        /// </summary>
        public DateTime dtStart;
        public DateTime dtEnd;
        /// <summary>
        /// The limit of the last occurrence from UNTIL=, in local time. It is 31 December 4500 when
        /// the rule has no UNTIL=, so the series reads as open-ended.
        /// </summary>
        public DateTime dtUntil;
        /// <summary>
        /// Every Nth unit of FREQ. It is 1 after Clear and changes only when the rule carries
        /// INTERVAL=.
        /// </summary>
        public int iInterval;
        /// <summary>
        /// Supplies the iPromptErrors switch and fnWriteMessageToLogFile, and messages are written
        /// only when iPromptErrors equals 1. LoadRecurrenceData and BuildGoogleRecurData both read
        /// it, including inside their catch blocks, so it must be set before either is called.
        /// </summary>
        public misReg RegInfo;

        /// <summary>
        /// Resets every field to its empty state before a new load. Strings become "", offsets 0,
        /// the three dates DateTime.Now, and iInterval 1, the value LoadRecurrenceData relies on
        /// when INTERVAL= is absent. RegInfo is set to null as well, so the caller assigns it again
        /// before loading or building.
        /// </summary>
        public void Clear()
        {
            sFreq = "";
            sDay = "";
            sTz = "";
            sWkst = "";
            sTzId = "";
            iTzoFrom = 0;
            iTzoTo = 0;
            iHour = 0;
            iMin = 0;
            iDLTzoFrom = 0;
            iDLTzoTo = 0;
            sDLTz = "";
            iDLHour = 0;
            iDLMin = 0;
            sStartDate = "";
            sStartTime = "";
            sEndDate = "";
            sEndTime = "";
            // DateTime.Now is only a placeholder here; a successful load replaces dtStart and
            // dtEnd.
            dtStart = DateTime.Now;
            dtEnd = DateTime.Now;
            dtUntil = DateTime.Now;
            iInterval = 1;
            RegInfo = null;
        }

        /// <summary>
        /// Reads text laid out as BuildGoogleRecurData writes it: a DTSTART; line, a DTEND; line,
        /// an RRULE: line, then an optional VTIMEZONE block. Each step finds a key in sRecData,
        /// takes the text up to the next "\r", then cuts sRecData just past that line's "\r\n"
        /// (iLen + 2), so the next search only sees what follows. It returns true only when every
        /// step completes, including the final parse of start and end. Any exception is logged and
        /// gives false, with the fields filled up to the failing step.
        /// </summary>
        public bool LoadRecurrenceData(string sRecData)
        {
            // Stays false unless the try block runs to its end.
            bool bResult = false;

            string s = "";
            string sDtStart = "";
            string sDtEnd = "";
            string sRrule = "";
            int iPos = 0;
            int iLen = 0;

            try
            {
                // get start date 
                iPos = 0;
                iLen = 0;
                // The "\r" search starts one character after the key, so it finds the end of the
                // key's own line.
                iPos = sRecData.IndexOf("DTSTART;");
                iLen = sRecData.IndexOf("\r", iPos + 1);
                if (iLen > 0)
                {
                    // When DTSTART; opens the text, iPos is 0 and the index of the first "\r"
                    // equals the line's length, so this takes exactly the line. For example, with
                    // "\r" at index 50 it takes characters 0 to 49.
                    sDtStart = sRecData.Substring(iPos, iLen);
                }
                // Cuts through the "\r\n": with "\r" at 50, the "\n" is at 51, so the remaining
                // text starts at 52 with the DTEND; line.
                sRecData = sRecData.Substring((iLen + 2), sRecData.Length - (iLen + 2));




                // get end date 
                iPos = 0;
                iLen = 0;
                iPos = sRecData.IndexOf("DTEND;");
                iLen = sRecData.IndexOf("\r", iPos + 1);
                if (iLen > 0)
                {
                    // The same cut as for DTSTART;, now on the shortened text where DTEND; comes
                    // first.
                    sDtEnd = sRecData.Substring(iPos, iLen);
                }
                sRecData = sRecData.Substring((iLen + 2), sRecData.Length - (iLen + 2));


                // get rrule 
                iPos = 0;
                iLen = 0;
                // The RRULE: line is the last required line. If no "\r" follows it, the text ends
                // with the rule and there is no VTIMEZONE block.
                iPos = sRecData.IndexOf("RRULE:");
                iLen = sRecData.IndexOf("\r", iPos + 1);
                if (iLen > 0)
                {
                    sRrule = sRecData.Substring(iPos, iLen);
                }
                else
                {
                    // Without a "\r" the rule runs to the end of the text. Emptying sRecData then
                    // skips the whole VTIMEZONE part below.
                    sRrule = sRecData.Substring(iPos, sRecData.Length);
                    sRecData = "";
                }
                // The VTIMEZONE lines are read only when text remains after the RRULE: line.
                if (sRecData.Length > 0)
                {
                    sRecData = sRecData.Substring((iLen + 2), sRecData.Length - (iLen + 2));

                    // get timezone info 
                    // Begin:VTIMEZONE 
                    iPos = 0;
                    iLen = 0;
                    // The VTIMEZONE keys are searched in the order BuildGoogleRecurData writes
                    // them: BEGIN:VTIMEZONE, TZID:, X-LIC-LOCATION:, then the DAYLIGHT part and
                    // the STANDARD part. The order matters because each search drops the matched
                    // line. TZOFFSETFROM:, TZOFFSETTO:, TZNAME:, DTSTART: and RRULE: appear in
                    // both parts. The first search of each key finds the DAYLIGHT copy, and the
                    // second, made after the DAYLIGHT lines are gone, finds the STANDARD one.
                    iPos = sRecData.IndexOf("BEGIN:VTIMEZONE");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        // A key with no "\r" after it leaves sRecData uncut, so the next search
                        // still sees the whole remainder.
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }
                    // TZID 
                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZID:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }
                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("X-LIC-LOCATION:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    // daylight saving 
                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("BEGIN:DAYLIGHT");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }
                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZOFFSETFROM:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZOFFSETTO:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZNAME:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }
                    iPos = 0;
                    iLen = 0;
                    // "DTSTART:" with a colon is the transition start inside the DAYLIGHT part.
                    // The event's own line used "DTSTART;" with a semicolon and was cut off first.
                    iPos = sRecData.IndexOf("DTSTART:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    // The event's own RRULE: line was already cut off above, so this search finds
                    // the rule inside the DAYLIGHT part.
                    iPos = sRecData.IndexOf("RRULE:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("END:DAYLIGHT");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    // standard info 

                    iPos = 0;
                    iLen = 0;
                    // From here the same keys repeat for the STANDARD part. The DAYLIGHT copies
                    // are already cut away, so each search lands on the STANDARD line.
                    iPos = sRecData.IndexOf("BEGIN:STANDARD");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }


                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZOFFSETFROM:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(0, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZOFFSETTO:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("TZNAME:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }


                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("DTSTART:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }


                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("RRULE:");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("END:STANDARD");
                    iLen = sRecData.IndexOf("\r", iPos + 1);
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                        sRecData = sRecData.Substring((iLen + 2), (sRecData.Length - (iLen + 2)));
                    }

                    iPos = 0;
                    iLen = 0;
                    iPos = sRecData.IndexOf("END:VTIMEZONE");
                    // END:VTIMEZONE is the last line, so iLen is the whole remaining length here,
                    // not the index of a "\r".
                    iLen = sRecData.Length;
                    if (iLen > 0)
                    {
                        s = sRecData.Substring(iPos, iLen);
                    }
                }

                // build start date 
                if (sDtStart.Length > 0)
                {
                    s = "";
                    iPos = 0;
                    iLen = 0;
                    // The value follows the first ":", after the TZID parameter. For
                    // "DTSTART;TZID=Eastern Standard Time:20240115T090000" it is
                    // "20240115T090000".
                    iPos = sDtStart.IndexOf(":");
                    iLen = sDtStart.Length;
                    if (iLen > 0)
                    {
                        s = sDtStart.Substring(iPos + 1, iLen - (iPos + 1));
                    }

                    // build start d ate 
                    if (s != "")
                    {
                        // A "T" after the date part marks a date-time value. A plain date such as
                        // "20240115" has none and takes the else branch.
                        if (s.IndexOf("T") > 0)
                        {
                            // Builds the date as MM-dd-yyyy. DateTime.Parse further down reads
                            // this with the invariant culture, whatever the machine's settings.
                            sStartDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                            // Characters 9-10, 11-12 and 13-14 hold hours, minutes and seconds.
                            // "20240115T090000" therefore gives sStartDate "01-15-2024" and
                            // sStartTime "09:00:00".
                            sStartTime = s.Substring(9, 2) + ":" + s.Substring(11, 2) + ":" + s.Substring(13, 2);
                        }
                        else
                        {
                            sStartDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                            // An all-day start has no time part and begins at midnight.
                            sStartTime = "00:00:00";
                        }
                    }

                }


                // build end date 
                if (sDtEnd.Length > 0)
                {
                    s = "";
                    iPos = 0;
                    iLen = 0;
                    // The same extraction as for the start: the value after the first ":" in the
                    // DTEND; line.
                    iPos = sDtEnd.IndexOf(":");
                    iLen = sDtEnd.Length;
                    if (iLen > 0)
                    {
                        s = sDtEnd.Substring(iPos + 1, iLen - (iPos + 1));
                    }

                    // build end d ate 
                    if (s != "")
                    {
                        if (s.IndexOf("T") > 0)
                        {
                            // For "20240115T100000" this gives "01-15-2024" and "10:00:00".
                            sEndDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                            sEndTime = s.Substring(9, 2) + ":" + s.Substring(11, 2) + ":" + s.Substring(13, 2);
                        }
                        else
                        {
                            sEndDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                            // A date-only end, like a date-only start, is taken at midnight.
                            sEndTime = "00:00:00";
                        }
                    }

                }

                // These hold the UNTIL parts only while dtUntil is built; they are not kept in
                // fields.
                string sUntilDate = "";
                string sUntilTime = "";
                // build rrule 
                if (sRrule.Length > 0)
                {
                    // freq 
                    s = "";
                    iPos = 0;
                    iLen = 0;
                    // The value runs from just after "FREQ=" (5 characters) to the next ";". In
                    // "RRULE:FREQ=WEEKLY;WKST=SU", FREQ= is at 6 and the ";" at 17, so the value
                    // is the 6 characters from 11: "WEEKLY".
                    iPos = sRrule.IndexOf("FREQ=");
                    // Like BYDAY, FREQ may be the last part of the rule: a missing ";" falls
                    // back to the end of the string.
                    iLen = sRrule.IndexOf(";", iPos + 5);
                    if (iLen < 0)
                    {
                        iLen = sRrule.Length;
                    }
                    if (iLen > 0)
                    {
                        s = sRrule.Substring(iPos + 5, iLen - (iPos + 5));
                    }
                    if (s != "")
                    {
                        sFreq = s;
                    }

                    // INTERVAL, every Nth day, week, month or year, stays 1 when absent.
                    iPos = sRrule.IndexOf("INTERVAL=");
                    if (iPos >= 0)
                    {
                        // The ";" search starts at INTERVAL= itself, which holds no ";". For
                        // "INTERVAL=2;" at index 40, the ";" is at 50 and the one character from
                        // 49 is "2". A value that is not a whole number makes Convert.ToInt32
                        // throw, and the load returns false.
                        iLen = sRrule.IndexOf(";", iPos);
                        if (iLen < 0)
                        {
                            iLen = sRrule.Length;
                        }
                        iInterval = Convert.ToInt32(sRrule.Substring(iPos + 9, iLen - (iPos + 9)));
                    }

                    s = "";
                    iPos = 0;
                    iLen = 0;
                    iPos = sRrule.IndexOf("WKST=");
                    // WKST is taken as exactly two letters. If WKST= is absent, sWkst stays
                    // empty.
                    if (iPos >= 0)
                    {
                        // If fewer than two characters follow WKST=, Substring throws, which also
                        // ends the load with false.
                        s = sRrule.Substring(iPos + 5, 2);
                    }
                    if (s != "")
                    {
                        sWkst = s;
                    }


                    s = "";
                    iPos = 0;
                    iLen = 0;
                    iPos = sRrule.IndexOf("UNTIL=");
                    // An open-ended rule gets an end date far in the future, so later comparisons
                    // against dtUntil treat it as never ending. The string is parsed with the
                    // invariant culture like the other dates.
                    if (iPos < 0)
                    {
                        dtUntil = DateTime.Parse("12-31-4500 00:00:00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // UNTIL may be the last part of the rule: a missing ";" falls back to
                        // the end of the string.
                        iLen = sRrule.IndexOf(";", iPos + 6);
                        if (iLen < 0)
                        {
                            iLen = sRrule.Length;
                        }
                        if (iLen > 0)
                        {
                            // "UNTIL=" is 6 characters, so "UNTIL=20241231T140000Z;" yields
                            // "20241231T140000Z".
                            s = sRrule.Substring(iPos + 6, iLen - (iPos + 6));
                        }
                        if (s != "")
                        {
                            if (s.IndexOf("T") > 0)
                            {
                                // A trailing "Z" after HHmmss marks a UTC time, which is turned
                                // into local time; without it the time is local already.
                                sUntilDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                                sUntilTime = s.Substring(9, 2) + ":" + s.Substring(11, 2) + ":" + s.Substring(13, 2);
                                // That value becomes "12-31-2024 14:00:00". The "Z" at index 15
                                // lies past the characters taken for the time.
                                dtUntil = DateTime.Parse(sUntilDate + " " + sUntilTime, CultureInfo.InvariantCulture);
                                if (s.EndsWith("Z"))
                                {
                                    // SpecifyKind marks the parsed value as UTC, so ToLocalTime
                                    // shifts it by the machine's offset. For example, 14:00 UTC
                                    // becomes 09:00 on a machine at UTC-5 in December.
                                    dtUntil = DateTime.SpecifyKind(dtUntil, DateTimeKind.Utc).ToLocalTime();
                                }
                            }
                            else
                            {
                                sUntilDate = s.Substring(4, 2) + "-" + s.Substring(6, 2) + "-" + s.Substring(0, 4);
                                sUntilTime = "00:00:00";
                                // A date-only UNTIL is midnight local time, with no UTC shift.
                                dtUntil = DateTime.Parse(sUntilDate + " " + sUntilTime, CultureInfo.InvariantCulture);
                            }
                        }
                    }


                    s = "";
                    iPos = 0;
                    iLen = 0;
                    iPos = sRrule.IndexOf("BYDAY=");
                    // BYDAY is allowed to be the last part of the rule. A missing ";" falls back
                    // to the end of the string, and a missing BYDAY= leaves sDay empty.
                    iLen = iPos < 0 ? 0 : sRrule.IndexOf(";", iPos);
                    if (iLen < 0)
                    {
                        iLen = sRrule.Length;
                    }
                    if (iLen > 0)
                    {
                        // "BYDAY=" is 6 characters, so "...;BYDAY=MO,WE" with no ";" after it
                        // yields "MO,WE".
                        s = sRrule.Substring(iPos + 6, iLen - (iPos + 6));
                    }
                    if (s != "")
                    {
                        if (s.IndexOf(";") == s.Length)
                        {
                            sDay = s.Substring(0, s.Length - 1);
                        }
                        else
                        {
                            sDay = s;
                        }
                    }
                }

                // The strings are logged before parsing, so a failing parse below still leaves
                // them in the log when iPromptErrors is 1.
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("sStartDate = [" + sStartDate + "] sStartTime = [" + sStartTime + "]");
                }
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("sEndDate = [" + sEndDate + "] sEndTime = [" + sEndTime + "]");
                }


                // build date and times 
                dtStart = DateTime.Parse(sStartDate + " " + sStartTime, CultureInfo.InvariantCulture);
                dtEnd = DateTime.Parse(sEndDate + " " + sEndTime, CultureInfo.InvariantCulture);

                // This is reached only after both parses, so true means dtStart and dtEnd hold the
                // text's values.
                bResult = true;
            }
            catch (Exception exp)
            {
                // Failures are only logged, not rethrown; the caller learns of them through the
                // false result.
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Error in clsReccurence = [" + exp.Message + "]");
                }
            }

            return bResult;
        }

        /// <summary>
        /// Builds the recurrence text that LoadRecurrenceData reads: DTSTART; and DTEND; lines with
        /// the item's zone IDs, one RRULE: line, and a VTIMEZONE block. The DAYLIGHT and STANDARD
        /// parts carry offsets measured from the item and transition dates from fnGetTransition.
        /// Every line ends in "\r\n", which the reader's iLen + 2 cuts depend on. It returns ""
        /// when the item yields no recurrence pattern or when any step throws, and a throw is
        /// logged through RegInfo.
        /// </summary>
        public string BuildGoogleRecurData(Outlook.AppointmentItem oItem)
        {
            string strDay = "";
            string strFull = "";
            string strFreq = "";
            string strDtStart = "";
            string strDtEnd = "";
            string strRrule = "";
            string strVTimezone = "";
            string strTzId = "";
            string strTzId2 = "";
            string strBeginDayLight = "";
            string strDayLightOffSetFrom = "";
            string strDayLightOffSetTo = "";
            string strDayLightName = "";
            string strDayLightStart = "";
            string strDayLightRrule = "";
            string strDayLightEnd = "";
            string strBeginStandard = "";
            string strStandardOffSetFrom = "";
            string strStandardOffSetTo = "";
            string strStandardName = "";
            string strStandardStart = "";
            string strStandardRrule = "";
            string strStandardEnd = "";
            string strEndVTimeZone = "";
            // lDiffHours and lDiffMins come from the start, and lDiffStdHours and lDiffStdMins
            // from the end. The adjustment further down moves one hour between the two hour
            // values.
            long lDiffHours = 0;
            long lDiffMins = 0;
            long lDiffStdHours = 0;
            long lDiffStdMins = 0;
            

            try
            {
                // A null pattern leaves strFull empty, so the method returns "".
                Outlook.RecurrencePattern oRec = oItem.GetRecurrencePattern();
                if (oRec != null)
                {
                    // dates off recurring appointment
                    strDtStart = "DTSTART;TZID=" + oItem.StartTimeZone.ID + ":" + oItem.Start.ToString("yyyyMMdd") + "T" + oItem.Start.ToString("HHmmss") + "\r\n";
                    // The end uses the end zone's ID, which may differ from the start zone's.
                    strDtEnd = "DTEND;TZID=" + oItem.EndTimeZone.ID + ":" + oItem.End.ToString("yyyyMMdd") + "T" + oItem.End.ToString("HHmmss") + "\r\n";
                    
                    // frequency 
                    switch (oRec.RecurrenceType)
                    {
                        case Outlook.OlRecurrenceType.olRecursDaily:
                            strFreq = "DAILY"; break;
                        case Outlook.OlRecurrenceType.olRecursWeekly:
                            strFreq = "WEEKLY"; break;
                        // Nth-weekday and fixed-day monthly patterns both map to MONTHLY, and the
                        // yearly kinds both map to YEARLY. Which day of the month or year is meant
                        // is added to the rule below.
                        case Outlook.OlRecurrenceType.olRecursMonthNth:
                            strFreq = "MONTHLY"; break;
                        case Outlook.OlRecurrenceType.olRecursMonthly:
                            strFreq = "MONTHLY"; break;
                        case Outlook.OlRecurrenceType.olRecursYearly:
                            strFreq = "YEARLY"; break;
                        case Outlook.OlRecurrenceType.olRecursYearNth:
                            strFreq = "YEARLY"; break;
                        // Any other recurrence type is written as WEEKLY.
                        default:
                            strFreq = "WEEKLY"; break;
                    }
                    // recurrence rule
                    strRrule = "RRULE:FREQ=" + strFreq + ";";
                    // The week always starts on Sunday.
                    strRrule = strRrule + "WKST=SU;";
                    // UNTIL is the start of the last occurrence, on PatternEndDate at the item's
                    // start time, in UTC as its "Z" says.
                    System.DateTime dtUntilUTC = oRec.PatternEndDate.Date.Add(oItem.Start.TimeOfDay).ToUniversalTime();
                    // For PatternEndDate 31 December 2024 and a 09:00 start on a machine at UTC-5,
                    // this writes "UNTIL=20241231T140000Z;". LoadRecurrenceData turns that back
                    // into 09:00 local.
                    strRrule = strRrule + "UNTIL=" + dtUntilUTC.ToString("yyyyMMdd") + "T" + dtUntilUTC.ToString("HHmmss") + "Z;";
                    // Every Nth day, week or month (a yearly pattern keeps every year), and which
                    // day is meant: the fixed day of the month, the month of a yearly series, and
                    // for the Nth-weekday kinds the Nth of the BYDAY days (Instance 5 is the last).
                    if (oRec.Interval > 1 && strFreq != "YEARLY")
                        strRrule = strRrule + "INTERVAL=" + oRec.Interval + ";";
                    if (oRec.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthly || oRec.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearly)
                        strRrule = strRrule + "BYMONTHDAY=" + oRec.DayOfMonth + ";";
                    if (strFreq == "YEARLY")
                        strRrule = strRrule + "BYMONTH=" + oRec.MonthOfYear + ";";
                    if (oRec.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthNth || oRec.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearNth)
                        strRrule = strRrule + "BYSETPOS=" + (oRec.Instance == 5 ? -1 : oRec.Instance) + ";";
                    // determine day of week for event
                    strDay = "";
                    // Days are tested in a fixed order from Monday to Sunday and joined with
                    // commas, so a Monday, Wednesday and Friday mask gives "MO,WE,FR". Each later
                    // test adds a comma only when strDay already holds a day. A mask with no day
                    // bits leaves strDay empty, and no BYDAY is written.
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olMonday) == Outlook.OlDaysOfWeek.olMonday)
                    {
                       strDay = "MO"; 
                    }
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olTuesday) == Outlook.OlDaysOfWeek.olTuesday)
                    {
                        if (strDay == "")
                        {
                            strDay = "TU";
                        }
                        else
                        {
                            strDay = strDay + ",TU";
                        }
                    }
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olWednesday) == Outlook.OlDaysOfWeek.olWednesday)
                    {
                        if (strDay == "")
                        {
                            strDay = "WE";
                        }
                        else
                        {
                            strDay = strDay + ",WE";
                        }
                    }
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olThursday) == Outlook.OlDaysOfWeek.olThursday)
                    {
                        if (strDay == "")
                        {
                            strDay = "TH";
                        }
                        else
                        {
                            strDay = strDay + ",TH";
                        }
                    }
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olFriday) == Outlook.OlDaysOfWeek.olFriday)
                    {
                        if (strDay == "")
                        {
                            strDay = "FR";
                        }
                        else
                        {
                            strDay = strDay + ",FR";
                        }
                    }
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olSaturday) == Outlook.OlDaysOfWeek.olSaturday)
                    {
                        if (strDay == "")
                        {
                            strDay = "SA";
                        }
                        else
                        {
                            strDay = strDay + ",SA";
                        }
                    }
                    // Sunday is tested last, so it ends the list even though WKST=SU names it as
                    // the first day of the week. "SU" alone results when it is the only day set.
                    if ((oRec.DayOfWeekMask & Outlook.OlDaysOfWeek.olSunday) == Outlook.OlDaysOfWeek.olSunday)
                    {
                        if (strDay == "")
                        {
                            strDay = "SU";
                        }
                        else
                        {
                            strDay = strDay + ",SU";
                        }
                    }
                    // BYDAY, where the pattern names days, comes last in the rule, which ends
                    // with no ";". LoadRecurrenceData allows for this when it reads each part.
                    if (strDay != "")
                        strRrule = strRrule + "BYDAY=" + strDay;
                    // TrimEnd drops the trailing ";" when no BYDAY was added. A monthly rule then
                    // ends "...;BYMONTHDAY=15" and a weekly one "...;BYDAY=MO,WE".
                    strRrule = strRrule.TrimEnd(';') + "\r\n";

                    // default vtimezone info ************************************
                    strVTimezone = "BEGIN:VTIMEZONE\r\n";      
                    // Both lines name the start zone, in the order LoadRecurrenceData searches for
                    // them.
                    strTzId = "TZID:" + oItem.StartTimeZone.ID + "\r\n";
                    strTzId2 = "X-LIC-LOCATION:" + oItem.StartTimeZone.ID + "\r\n";


                    // daylight info ************************************
                    strBeginDayLight = "BEGIN:DAYLIGHT\r\n";
                    System.DateTime dtLST = oItem.Start;
                    System.DateTime dtUTC = oItem.StartUTC;
                    // The local start minus the UTC start is the item's UTC offset at the start.
                    // For example, 09:00 local and 14:00 UTC give -5 hours. The hours carry the
                    // sign and the minutes are kept apart: +5:30 gives 5 and 30, -3:30 gives -3
                    // and 30.
                    System.TimeSpan tspan = dtLST - dtUTC;
                    lDiffHours = tspan.Hours;
                    lDiffMins = Math.Abs(tspan.Minutes);
                    System.DateTime dtLST1 = oItem.End;
                    System.DateTime dtUTC1 = oItem.EndUTC;
                    // The same measurement at the item's end gives the second offset, which the
                    // adjustment below turns into the daylight one.
                    System.TimeSpan tspan1 = dtLST1 - dtUTC1;
                    lDiffStdHours = tspan1.Hours;
                    lDiffStdMins = Math.Abs(tspan1.Minutes);
                    // IsDaylightSavingTime is checked against the machine's own time zone, not the
                    // item's. lDiffHours ends as the standard offset and lDiffStdHours as the
                    // daylight one: in summer the measured offset is the daylight one, so the
                    // standard offset is an hour less; in winter the daylight offset is an hour
                    // more. US Eastern gives -5 and -4 in either season.
                    if (oItem.Start.IsDaylightSavingTime() == true)
                    {
                        lDiffHours = lDiffHours - 1;

                    }
                    else
                    {
                        lDiffStdHours = lDiffStdHours + 1;
                         
                    }

                    

                    // offset, signed as +hhmm or -hhmm
                    strDayLightOffSetFrom = "TZOFFSETFROM:" + lDiffHours.ToString("+00;-00") + lDiffMins.ToString("00") + "\r\n";
                    // "+00;-00" writes a sign before two digits. US Eastern gives
                    // "TZOFFSETFROM:-0500" and "TZOFFSETTO:-0400" here; +5 with 30 minutes gives
                    // "+0530", and zero hours take the positive section, "+00".
                    strDayLightOffSetTo = "TZOFFSETTO:" + lDiffStdHours.ToString("+00;-00") + lDiffStdMins.ToString("00") + "\r\n";
                    // name
                    strDayLightName = "TZNAME:" + ConvertStdTimeZoneToSavingShortDesc(oItem.EndTimeZone.ID) + "\r\n";
                    // The DST transitions are the machine's own in the year of the start, like
                    // the offsets above. A zone without them keeps the second Sunday in March and
                    // the first Sunday in November.
                    strDayLightStart = "DTSTART:" + "19700308T020000" + "\r\n";

                    // rrule
                    strDayLightRrule = "RRULE:FREQ=YEARLY;BYMONTH=3;BYDAY=2SU\r\n";
                    // Overwrites both defaults when the machine's zone changes offset in the
                    // start's year. For US Eastern in 2024 the lines become
                    // "DTSTART:20240310T020000" and "RRULE:FREQ=YEARLY;BYMONTH=3;BYDAY=2SU".
                    fnGetTransition(dtLST.Year, true, ref strDayLightStart, ref strDayLightRrule);
                    strDayLightEnd = "END:DAYLIGHT\r\n";

                    // standard info ************************************
                    strBeginStandard = "BEGIN:STANDARD\r\n";
                    // The STANDARD part swaps the hour pair used for DAYLIGHT, so for US Eastern
                    // it runs from -0400 to -0500.
                    strStandardOffSetFrom = "TZOFFSETFROM:" + lDiffStdHours.ToString("+00;-00") + lDiffMins.ToString("00") + "\r\n";
                    strStandardOffSetTo = "TZOFFSETTO:" + lDiffHours.ToString("+00;-00") + lDiffStdMins.ToString("00") + "\r\n";
                    // The standard name uses the other switch, so "Eastern Standard Time" writes
                    // "TZNAME:EST".
                    strStandardName = "TZNAME:" + ConvertTimeZoneToShortDesc(oItem.EndTimeZone.ID) + "\r\n";
                    strStandardStart = "DTSTART:" + "19701101T020000" + "\r\n";
                    strStandardRrule = "RRULE:FREQ=YEARLY;BYMONTH=11;BYDAY=1SU\r\n";
                    // For US Eastern in 2024 this yields "DTSTART:20241103T020000" and
                    // "RRULE:FREQ=YEARLY;BYMONTH=11;BYDAY=1SU".
                    fnGetTransition(dtLST.Year, false, ref strStandardStart, ref strStandardRrule);
                    strStandardEnd = "END:STANDARD\r\n";
                    // This closing line is the last of the text, which is why the reader takes it
                    // up to the end rather than up to a "\r".
                    strEndVTimeZone = "END:VTIMEZONE\r\n";

                    // put it together
                    strFull = strDtStart;
                    strFull = strFull + strDtEnd;
                    strFull = strFull + strRrule;
                    strFull = strFull + strVTimezone;
                    strFull = strFull + strTzId;
                    strFull = strFull + strTzId2;
                    strFull = strFull + strBeginDayLight;
                    strFull = strFull + strDayLightOffSetFrom;
                    strFull = strFull + strDayLightOffSetTo;
                    strFull = strFull + strDayLightName;
                    strFull = strFull + strDayLightStart;
                    strFull = strFull + strDayLightRrule;
                    strFull = strFull + strDayLightEnd;
                    strFull = strFull + strBeginStandard;
                    strFull = strFull + strStandardOffSetFrom;
                    strFull = strFull + strStandardOffSetTo;
                    strFull = strFull + strStandardName;
                    strFull = strFull + strStandardStart;
                    strFull = strFull + strStandardRrule;
                    strFull = strFull + strStandardEnd;
                    strFull = strFull + strEndVTimeZone;
                }
            }
            catch (Exception ex)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Error in BuildGoogleRecurData = [" + ex.Message + "]");
                }
            }
            // Returns "" when no pattern was found or an exception was caught.
            return strFull;
        }

        /// <summary>
        /// Finds the machine's change of UTC offset in iYear that begins daylight saving time
        /// (bDaylight) or ends it, and sets the DTSTART line (the local time before the change)
        /// and the yearly RRULE line (its weekday as the Nth, or the last, of its month) of that
        /// VTIMEZONE block. Without such a change both lines stay as they are.
        /// </summary>
        private static void fnGetTransition(int iYear, bool bDaylight, ref string sStart, ref string sRrule)
        {
            // Walks the whole year in UTC in 30-minute steps, 17,568 steps in a leap year. At each
            // step it compares the machine's local offset with the offset at the previous step,
            // and the first change in the wanted direction ends the search.
            System.DateTime dtUTC = new System.DateTime(iYear, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            System.TimeSpan tsBefore = TimeZoneInfo.Local.GetUtcOffset(dtUTC);
            // The loop stops once a step crosses into the next year, so a year without a change of
            // offset returns with both lines untouched.
            for (; dtUTC.Year == iYear; dtUTC = dtUTC.AddMinutes(30))
            {
                System.TimeSpan tsAfter = TimeZoneInfo.Local.GetUtcOffset(dtUTC);
                // An increase in offset marks the start of daylight time and a decrease its end.
                // Only the direction is tested, not the month.
                if (tsAfter != tsBefore && (tsAfter > tsBefore) == bDaylight)
                {
                    // Adding the offset from before the change gives the local clock time at which
                    // it happens. US Eastern's spring change is found at 07:00 UTC on 10 March
                    // 2024, and 07:00 minus 5 hours is 02:00.
                    System.DateTime dtLocal = dtUTC + tsBefore;
                    // The Nth weekday of the month is (Day + 6) / 7, so day 10 is the 2nd. When
                    // the same weekday does not occur a week later in the month, it is written as
                    // the last, "-1". On 31 March, 31 + 7 exceeds 31; day 24 of a 31-day month
                    // stays "4" and day 25 becomes "-1".
                    string sWeek = dtLocal.Day + 7 > System.DateTime.DaysInMonth(dtLocal.Year, dtLocal.Month) ? "-1" : ((dtLocal.Day + 6) / 7).ToString();
                    sStart = "DTSTART:" + dtLocal.ToString("yyyyMMdd") + "T" + dtLocal.ToString("HHmmss") + "\r\n";
                    // DayOfWeek values print as English enum names, so the first two letters
                    // upper-cased give "SU", "MO" and so on. Sunday 10 March gives "BYDAY=2SU".
                    sRrule = "RRULE:FREQ=YEARLY;BYMONTH=" + dtLocal.Month + ";BYDAY=" + sWeek + dtLocal.DayOfWeek.ToString().Substring(0, 2).ToUpperInvariant() + "\r\n";
                    return;
                }
                // Each step is compared with the one before it.
                tsBefore = tsAfter;
            }
        }

        /// <summary>
        /// Maps a zone name, matched exactly and case-sensitively, to the abbreviation written as
        /// the STANDARD part's TZNAME. A name not listed gives "UTC". Several abbreviations serve
        /// more than one name, such as "AST" for Alaska and for Atlantic Standard Time, so a result
        /// does not lead back to one zone.
        /// </summary>
        private string ConvertTimeZoneToShortDesc(string sTZ)
        {
            string str = "";

            switch (sTZ)
            {
                case "Greenwich Mean Time ":
                    str = "GMT";
                    break;
                case "Universal Coordinated Time":
                    str = "UTC";
                    break;
                case "European Central Time":
                    str = "ECT";
                    break;
                case "Eastern European Time":
                    str = "EET";
                    break;
                case "(Arabic) Egypt Standard Time":
                    str = "ART";
                    break;
                case "Eastern African Time":
                    str = "EAT";
                    break;
                case "Middle East Time":
                    str = "MET";
                    break;
                case "Near East Time":
                    str = "NET";
                    break;
                case "Pakistan Lahore Time":
                    str = "PLT";
                    break;
                case "India Standard Time":
                    str = "IST";
                    break;
                case "Bangladesh Standard Time":
                    // "BST" stands here for Bangladesh and further down for British Summer Time,
                    // just as "IST" serves both India and Irish Summer Time.
                    str = "BST";
                    break;
                case "Vietnam Standard Time":
                    str = "VST";
                    break;
                case "China Taiwan Time":
                    str = "CTT";
                    break;
                case "Japan Standard Time":
                    str = "JST";
                    break;
                case "Australia Central Time":
                    str = "ACT";
                    break;
                case "Australia Eastern Time":
                    str = "AET";
                    break;
                case "Solomon Standard Time":
                    str = "SST";
                    break;
                case "New Zealand Standard Time":
                    str = "NST";
                    break;
                case "Midway Islands Time":
                    str = "MIT";
                    break;
                case "Hawaii Standard Time":
                    str = "HST";
                    break;
                case "Alaska Standard Time":
                    str = "AST";
                    break;
                case "Pacific Standard Time":
                    str = "PST";
                    break;
                case "Phoenix Standard Time":
                    str = "PNT";
                    break;
                case "Mountain Standard Time":
                    str = "MST";
                    break;
                case "Central Standard Time":
                    str = "CST";
                    break;
                case "Eastern Standard Time":
                    str = "EST";
                    break;
                case "Indiana Eastern Standard Time":
                    str = "IET";
                    break;
                case "Puerto Rico and US Virgin Islands Time":
                    str = "PRT";
                    break;
                case "Canada Newfoundland Time":
                    str = "CNT";
                    break;
                case "Argentina Standard Time":
                    str = "AGT";
                    break;
                case "Brazil Eastern Time":
                    str = "BET";
                    break;
                case "Central African Time":
                    str = "CAT";
                    break;
                case "Australian Central Daylight Time":
                    str = "ACDT";
                    break;
                case "Australian Central Standard Time":
                    str = "ACST";
                    break;
                case "Atlantic Daylight Time":
                    str = "ADT";
                    break;
                case "Australian Eastern Daylight Time":
                    str = "AEDT";
                    break;
                case "Australian Eastern Summer Time":
                    str = "AEDT";
                    break;
                case "Australian Eastern Standard Time":
                    str = "AEST";
                    break;
                case "Alaska Daylight Time":
                    str = "AKDT";
                    break;
                case "Atlantic Standard Time":
                    str = "AST";
                    break;
                case "Australian Western Daylight Time":
                    str = "AWDT";
                    break;
                case "Australian Western Standard Time":
                    str = "AWST";
                    break;
                case "British Summer Time":
                    str = "BST";
                    break;
                case "Central Daylight Time":
                    str = "CDT";
                    break;
                case "Central European Daylight Time":
                    str = "CEDT";
                    break;
                case "Central European Summer Time":
                    str = "CEST";
                    break;
                case "Central European Time":
                    str = "CET";
                    break;
                case "Central Summer Time":
                    str = "CST";
                    break;
                case "Christmas Island Time":
                    str = "CXT";
                    break;
                case "Eastern Daylight Time":
                    str = "EDT";
                    break;
                case "Eastern European Daylight Time":
                    str = "EEDT";
                    break;
                case "Eastern European Summer Time":
                    str = "EEST";
                    break;
                case "Eastern Summer Time":
                    str = "EST";
                    break;
                case "Irish Summer Time":
                    str = "IST";
                    break;
                case "Mountain Daylight Time":
                    str = "MDT";
                    break;
                case "Moscow Daylight Time":
                    str = "MSD";
                    break;
                case "Moscow Standard Time":
                    str = "MSK";
                    break;
                case "Newfoundland Daylight Time":
                    str = "NDT";
                    break;
                case "Norfolk (Island) Time":
                    str = "NFT";
                    break;
                case "Newfoundland Standard Time":
                    str = "NST";
                    break;
                case "Pacific Daylight Time":
                    str = "PDT";
                    break;
                case "Western Daylight Time":
                    str = "WDT";
                    break;
                case "Western European Daylight Time":
                    str = "WEDT";
                    break;
                case "Western European Summer Time":
                    str = "WEST";
                    break;
                case "Western European Time":
                    str = "WET";
                    break;
                case "Western Summer Time":
                    str = "WST";
                    break;
                default:
                    // Unlisted names fall back to "UTC", the same default as in
                    // ConvertStdTimeZoneToSavingShortDesc.
                    str = "UTC";
                    break;
            }
            return str;
        }
        /// <summary>
        /// Uses the same keys as ConvertTimeZoneToShortDesc and supplies the DAYLIGHT part's
        /// TZNAME. The two switches differ only in the nine entries from Hawaii to Puerto Rico
        /// below; every other name gives the same abbreviation in both.
        /// </summary>
        private string ConvertStdTimeZoneToSavingShortDesc(string sTZ)
        {
            string str = "";

            switch (sTZ)
            {
                case "Greenwich Mean Time ":
                    str = "GMT";
                    break;
                case "Universal Coordinated Time":
                    str = "UTC";
                    break;
                case "European Central Time":
                    str = "ECT";
                    break;
                case "Eastern European Time":
                    str = "EET";
                    break;
                case "(Arabic) Egypt Standard Time":
                    str = "ART";
                    break;
                case "Eastern African Time":
                    str = "EAT";
                    break;
                case "Middle East Time":
                    str = "MET";
                    break;
                case "Near East Time":
                    str = "NET";
                    break;
                case "Pakistan Lahore Time":
                    str = "PLT";
                    break;
                case "India Standard Time":
                    str = "IST";
                    break;
                case "Bangladesh Standard Time":
                    str = "BST";
                    break;
                case "Vietnam Standard Time":
                    str = "VST";
                    break;
                case "China Taiwan Time":
                    str = "CTT";
                    break;
                case "Japan Standard Time":
                    str = "JST";
                    break;
                case "Australia Central Time":
                    str = "ACT";
                    break;
                case "Australia Eastern Time":
                    str = "AET";
                    break;
                case "Solomon Standard Time":
                    str = "SST";
                    break;
                case "New Zealand Standard Time":
                    str = "NST";
                    break;
                case "Midway Islands Time":
                    str = "MIT";
                    break;
                case "Hawaii Standard Time":
                    // From here to Puerto Rico the entries differ from the other switch: Hawaii
                    // gives "HDT" here and "HST" there, Pacific "PDT" and "PST", and Phoenix "PST"
                    // and "PNT".
                    str = "HDT";
                    break;
                case "Alaska Standard Time":
                    str = "ADT";
                    break;
                case "Pacific Standard Time":
                    str = "PDT";
                    break;
                case "Phoenix Standard Time":
                    str = "PST";
                    break;
                case "Mountain Standard Time":
                    str = "MDT";
                    break;
                case "Central Standard Time":
                    str = "CDT";
                    break;
                case "Eastern Standard Time":
                    str = "EDT";
                    break;
                case "Indiana Eastern Standard Time":
                    str = "IDT";
                    break;
                case "Puerto Rico and US Virgin Islands Time":
                    str = "PDT";
                    break;
                case "Canada Newfoundland Time":
                    str = "CNT";
                    break;
                case "Argentina Standard Time":
                    str = "AGT";
                    break;
                case "Brazil Eastern Time":
                    str = "BET";
                    break;
                case "Central African Time":
                    str = "CAT";
                    break;
                case "Australian Central Daylight Time":
                    str = "ACDT";
                    break;
                case "Australian Central Standard Time":
                    str = "ACST";
                    break;
                case "Atlantic Daylight Time":
                    str = "ADT";
                    break;
                case "Australian Eastern Daylight Time":
                    str = "AEDT";
                    break;
                case "Australian Eastern Summer Time":
                    str = "AEDT";
                    break;
                case "Australian Eastern Standard Time":
                    str = "AEST";
                    break;
                case "Alaska Daylight Time":
                    str = "AKDT";
                    break;
                case "Atlantic Standard Time":
                    str = "AST";
                    break;
                case "Australian Western Daylight Time":
                    str = "AWDT";
                    break;
                case "Australian Western Standard Time":
                    str = "AWST";
                    break;
                case "British Summer Time":
                    str = "BST";
                    break;
                case "Central Daylight Time":
                    str = "CDT";
                    break;
                case "Central European Daylight Time":
                    str = "CEDT";
                    break;
                case "Central European Summer Time":
                    str = "CEST";
                    break;
                case "Central European Time":
                    str = "CET";
                    break;
                case "Central Summer Time":
                    str = "CST";
                    break;
                case "Christmas Island Time":
                    str = "CXT";
                    break;
                case "Eastern Daylight Time":
                    str = "EDT";
                    break;
                case "Eastern European Daylight Time":
                    str = "EEDT";
                    break;
                case "Eastern European Summer Time":
                    str = "EEST";
                    break;
                case "Eastern Summer Time":
                    str = "EST";
                    break;
                case "Irish Summer Time":
                    str = "IST";
                    break;
                case "Mountain Daylight Time":
                    str = "MDT";
                    break;
                case "Moscow Daylight Time":
                    str = "MSD";
                    break;
                case "Moscow Standard Time":
                    str = "MSK";
                    break;
                case "Newfoundland Daylight Time":
                    str = "NDT";
                    break;
                case "Norfolk (Island) Time":
                    str = "NFT";
                    break;
                case "Newfoundland Standard Time":
                    str = "NST";
                    break;
                case "Pacific Daylight Time":
                    str = "PDT";
                    break;
                case "Western Daylight Time":
                    str = "WDT";
                    break;
                case "Western European Daylight Time":
                    str = "WEDT";
                    break;
                case "Western European Summer Time":
                    str = "WEST";
                    break;
                case "Western European Time":
                    str = "WET";
                    break;
                case "Western Summer Time":
                    str = "WST";
                    break;
                default:
                    // An unlisted name writes "TZNAME:UTC" in the DAYLIGHT part as well.
                    str = "UTC";
                    break;
            }
            return str;
        }
    }
}
