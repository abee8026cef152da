/*
 * Copies product details from a text file in the common application data folder into the registry
 * when the file's version is newer than the stored one. The constructor sets the key path, then
 * calls NeedsUpdate, which parses the file into the public fields. Only then does it call
 * SaveSettings, which writes those fields, so it depends on that order. Any exception in either
 * step is swallowed.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;

internal sealed class UpdateChecker
{
    public string Author;
    public string Title;
    public string Company;
    public string Copyright;
    public string Contact;
    public string Version;
    /// <summary>
    /// Set in the constructor before NeedsUpdate runs, since both methods read and write under this
    /// key.
    /// </summary>
    private string updateKeyPath;

    public UpdateChecker()
    {
        this.updateKeyPath = StringDecoder.jb(1483195204);
        try
        {
            if (this.NeedsUpdate())
            {
                this.SaveSettings();
            }
        }
        catch (Exception ex)
        {
            // Records and then clears the exception in the VB runtime's error state, so
            // construction never fails. A missing key, unreadable file or non-numeric version just
            // ends the check.
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
    }

    public bool NeedsUpdate()
    {
        string text;
        bool result;
        string versionFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + StringDecoder.jb(1483195236);
        // With no file there is nothing to copy, so no update is reported.
        if (!File.Exists(versionFile))
        {
            result = false;
        }
        else
        {
            StreamReader streamReader = new StreamReader(versionFile);
            while (streamReader.Peek() != -1)
            {
                // Each line goes through one replacement before the prefix tests.
                text = streamReader.ReadLine().Replace(StringDecoder.jb(1483195139), StringDecoder.jb(1483195188));
                // Every prefix test runs on every line, so a later matching line overwrites an
                // earlier value. Each Substring call drops that many leading characters.
                if (text.IndexOf(StringDecoder.jb(1483195180)) == 0)
                {
                    this.Author = text.Substring(2);
                }
                if (text.IndexOf(StringDecoder.jb(1483195173)) == 0)
                {
                    this.Title = text.Substring(4);
                }
                if (text.IndexOf(StringDecoder.jb(1483194576)) == 0)
                {
                    this.Company = text.Substring(2);
                }
                if (text.IndexOf(StringDecoder.jb(1483194569)) == 0)
                {
                    this.Copyright = text.Substring(5);
                }
                if (text.IndexOf(StringDecoder.jb(1483194565)) == 0)
                {
                    this.Contact = text.Substring(2);
                }
                if (text.IndexOf(StringDecoder.jb(1483194622)) == 0)
                {
                    this.Version = text.Substring(3);
                }
            }
            // This value name is the one SaveSettings uses when it writes Version.
            string text2 = RegistryStore.ReadStringValue(StringDecoder.jb(1483194600), this.updateKeyPath, string.Empty);
            // An empty stored value triggers an update. Otherwise both sides are converted to long
            // and compared numerically: file "12" against stored "9" gives 12 > 9, true, where a
            // string comparison would rank "12" below "9". Equal versions give false, and a
            // non-numeric value throws.
            if (Operators.CompareString(text2, string.Empty, false) == 0)
            {
                result = true;
            }
            else if (Conversions.ToLong(this.Version) > Conversions.ToLong(text2))
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        return result;
    }

    public bool SaveSettings()
    {
        // Removes a subkey first, then makes sure updateKeyPath exists so the writes that follow
        // have a target.
        RegistryStore.DeleteSubKey(StringDecoder.jb(1483169222), StringDecoder.jb(1483194593));
        RegistryStore.OpenOrCreateKey(this.updateKeyPath);
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194516), this.updateKeyPath, this.Author, string.Empty);
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194508), this.updateKeyPath, this.Title, string.Empty);
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194502), this.updateKeyPath, this.Company, string.Empty);
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194558), this.updateKeyPath, this.Copyright, string.Empty);
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194537), this.updateKeyPath, this.Contact, string.Empty);
        // Version is stored under the same name NeedsUpdate reads, so a later check against the
        // same file returns false.
        RegistryStore.WriteValueIfChanged(StringDecoder.jb(1483194600), this.updateKeyPath, this.Version, string.Empty);
        // default(bool) is false, so this method always returns false whatever the writes did.
        bool result = default(bool);
        return result;
    }
}
