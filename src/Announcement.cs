/*
 * Plain serializable record holding one announcement's icon, title, content and link.
 */
using System;

[Serializable]
public class Announcement {
    public string iconText;
    public int iconType;
    public string title;
    public string content;
    public string linkText;
    public string link;
}
