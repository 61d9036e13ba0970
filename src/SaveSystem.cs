/*
 * Stores purchase history and player data as XML strings in PlayerPrefs and, unless cloud services
 * are disabled, in numbered cloud slots through NerdGPG: slot 0 holds purchase history and slot id
 * + 1 holds each player. The save methods write locally first and log cloud failures without
 * throwing. The retrieve methods read either a cloud slot or a PlayerPrefs key and deserialize it.
 * Track best times and star counts are separate PlayerPrefs entries, and SaveToDisc flushes
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

using System.Text;

public static class SaveSystem
{
    private static string VERSION_SUFFIX = "";
    private static string KEY_PREFIX = "HKK_CoreData_" + VERSION_SUFFIX;

    private static void SaveToCloud(string value, int index)
    {
        if (Prefs.DISABLE_CLOUD_SERVICES)
            return;

        // Copies the string's UTF-16 code units byte for byte, two bytes per char, which
        // LoadFromCloud decodes with Encoding.Unicode.
        byte[] bytes = new byte[value.Length * 2];
        Buffer.BlockCopy(value.ToCharArray(), 0, bytes, 0, bytes.Length);
        NerdGPG.Instance().saveToCloud(index, bytes);
    }

    private static string LoadFromCloud(int index)
    {
        // When cloud services are disabled this returns an empty string rather than null.
        if (Prefs.DISABLE_CLOUD_SERVICES)
            return "";

        string result = null;

        byte[] data = null;

        // Reads data that NerdGPG already loaded for the slot; SignIn requests slots 0 through 10
        // after authenticating.
        data = NerdGPG.Instance().getKeyLoadedData(index);
        result = Encoding.Unicode.GetString(data);

        return result;
    }

    /// <summary>
    /// Always writes the local copy; passing includingCloud as false skips only the cloud slot. A
    /// cloud error is logged, and the local save still stands.
    /// </summary>
    public static void SavePurchaseHistory(PurchaseHistory history, bool includingCloud = true)
    {
        Type T = typeof(PurchaseHistory);
        XmlSerializer SerializerObj = new XmlSerializer(T);
        StringBuilder builder = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true }))
        {
            SerializerObj.Serialize(writer, history);
        }

        string key = "Purchases";

        PlayerPrefs.SetString(key, builder.ToString());

        if (Prefs.DISABLE_CLOUD_SERVICES || !includingCloud)
            return;

        try
        {
            SaveToCloud(builder.ToString(), 0);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not save purchase history to cloud services");
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Player 2, for example, is stored under "Player 2" and cloud slot 3, which keeps slot 0 for
    /// purchase history.
    /// </summary>
    public static void SavePlayerData(PlayerData data)
    {
        Type T = typeof(PlayerData);
        XmlSerializer SerializerObj = new XmlSerializer(T);
        StringBuilder builder = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true }))
        {
            SerializerObj.Serialize(writer, data);
        }

        string key = "Player " + data.id;

        PlayerPrefs.SetString(key, builder.ToString());

        if (Prefs.DISABLE_CLOUD_SERVICES)
            return;

        try
        {
            SaveToCloud(builder.ToString(), data.id + 1);
        }
        catch (Exception e)
        {
            Debug.LogError("Could not save player data to cloud services");
            Debug.LogError(e.ToString());
        }
    }

    public static bool TestConnection()
    {
        // Counts any reachability other than NotReachable as connected, without making a request.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }


    public static PurchaseHistory RetrievePurchaseHistory()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PurchaseHistory));

        string data = LoadFromCloud(0);

        if (data == null)
            throw new InvalidOperationException("There is no purchase history present for purchases");

        PurchaseHistory result;
        using (TextReader reader = new StringReader(data))
        {
            result = (PurchaseHistory)(object)serializer.Deserialize(reader);
        }
        return result;
    }

    public static PlayerData RetrievePlayerData(int id)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));

        int cloudId = id + 1;

        string data = LoadFromCloud(cloudId);

        if(data == null)
            throw new InvalidOperationException("There is no player data present for player data " + id);

        PlayerData result;
        using (TextReader reader = new StringReader(data))
        {
            result = (PlayerData)serializer.Deserialize(reader);
        }
        return result;
    }

    /// <summary>
    /// Throws InvalidOperationException when the Purchases key has never been written.
    /// </summary>
    public static PurchaseHistory RetrievePurchaseHistoryLocal()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PurchaseHistory));

        string key = "Purchases";

        if (!PlayerPrefs.HasKey(key))
            throw new InvalidOperationException("There is no purchase history present for " + key);

        string data = PlayerPrefs.GetString(key);

        if (data == null)
            throw new InvalidOperationException("There is no purchase history present for " + key);

        PurchaseHistory result;
        using (TextReader reader = new StringReader(data))
        {
            result = (PurchaseHistory)(object)serializer.Deserialize(reader);
        }
        return result;
    }

    public static PlayerData RetrievePlayerDataLocal(int id)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));

        string key = "Player " + id;

        if (!PlayerPrefs.HasKey(key))
            throw new InvalidOperationException("There is no player data present for " + key);

        string data = PlayerPrefs.GetString(key);

        if(data == null)
            throw new InvalidOperationException("There is no player data present for " + key);

        PlayerData result;
        using (TextReader reader = new StringReader(data))
        {
            result = (PlayerData)serializer.Deserialize(reader);
        }
        return result;
    }

    [Obsolete]
    public static void SaveBestTime(string trackName, float time)
    {
        if (!PlayerPrefs.HasKey(trackName + " Time") ||
            PlayerPrefs.GetFloat(trackName + " Time") > time)
            PlayerPrefs.SetFloat(trackName + " Time", time);
    }

    [Obsolete]
    public static void SaveStars(string trackName, int stars)
    {
        if (!PlayerPrefs.HasKey(trackName + " Stars") ||
            PlayerPrefs.GetInt(trackName + " Stars") < stars)
            PlayerPrefs.SetInt(trackName + " Stars", stars);
    }

    /// <summary>
    /// Flushes PlayerPrefs to storage; the result is always true.
    /// </summary>
    public static bool SaveToDisc()
    {

        PlayerPrefs.Save();

        return true;
    }
    
    private static void WriteToDisk()
    {
    }

    /// <summary>
    /// Returns 0 when no time is stored for the track; GetStars does the same for stars.
    /// </summary>
    public static float GetBestLapTime(string trackName)
    {
        if (PlayerPrefs.HasKey(trackName + " Time"))
            return PlayerPrefs.GetFloat(trackName + " Time");

        return 0;
    }

    public static int GetStars(string trackName)
    {

        if (PlayerPrefs.HasKey(trackName + " Stars"))
            return PlayerPrefs.GetInt(trackName + " Stars");

        return 0;
    }
}
