/*
 * Holds five text values, vid, name, date, time and all, each returned as it stands by its getter.
 */
using System;

class XmlInfo
{
    private String vid;
    private String name;
    private String date;
    private String time;
    private String all;

    public String getVid()
    {
        return vid;
    }

    public String getName()
    {
        return name;
    }

    public String getDate()
    {
        return date;
    }

    public String getTime()
    {
        return time;
    }
    
    public String getAll()
    {
        return all;
    }
}
