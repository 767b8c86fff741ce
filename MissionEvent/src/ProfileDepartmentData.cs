/*
 * Holds the saved state of one department room: its wing, room number and type come from the
 * constructor, and the level, timing and staff fields are set by callers later. Efficiency is
 * never set here, so it starts at 0.
 */
using System;
using System.Collections.Generic;

public class ProfileDepartmentData
{
    public ProfileDepartmentData(int wingId, int roomNumber, DepartmentType type)
    {
        WingId = wingId;
        RoomNumber = roomNumber;
        Type = type;

        Level = 1;
        // Level starts at 1 and each start time at -1, so a new record is not the same as an
        // all-zero one.
        ConstructionStartTime = -1;
        WorkingStartTime = -1;
        UpgradeStartTime = -1;
        SpecialState = 0;
        InternalNumber = 0;

        // StaffData starts as an empty list rather than null, so callers can add to it right after
        // construction.
        StaffData = new List<int>();
    }

    public int WingId { get; set; }
    public int RoomNumber { get; set; }
    public DepartmentType Type { get; set; }
    public int Level { get; set; }
    public int Efficiency { get; set; }

    public long ConstructionStartTime { get; set; }
    public long WorkingStartTime { get; set; }
    public long UpgradeStartTime { get; set; }
    public int SpecialState { get; set; }
    public int InternalNumber { get; set; }

    public List<int> StaffData;
}
