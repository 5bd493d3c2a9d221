/*
 * Turns dialogue CSV text into a list of TimeLineData records. ReadVoiceData splits the text with
 * CSV.Decode, skips the header row and fills each record by column position, trimming cells
 * through Cell, splitting the sound-effect column with ReadSoundEffects and reading numbers with
 * ReadFloat. One shared instance is made lazily through Instance.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads the dialogue CSV: a header row, then one TimeLineData a row, its columns in the order of
/// the TimeLineData fields.
/// </summary>
public class SoundTimeLinePlayer
{
    private static SoundTimeLinePlayer m_instance;
    public static SoundTimeLinePlayer Instance
    {
        get
        {
            // Made on the first read and reused by every later caller.
            if (m_instance == null)
            {
                m_instance = new SoundTimeLinePlayer();
            }
            return m_instance;
        }
    }

    [System.Serializable]
    public class SoundEffect
    {
        public string path;
        public float delay;
    }

    [System.Serializable]
    public class TimeLineData
    {
        public string role;
        public string direction;
        public string interaction;
        /// <summary> written "path:delay;path:delay" </summary>
        public List<SoundEffect> soundEffects;
        public string filePath;
        public string text;
        public float delay;
        public string animation;
        public string endAnimation;
    }

    public List<TimeLineData> ReadVoiceData(string csv)
    {
        var datas = new List<TimeLineData>();
        var rows = CSV.Decode(csv);
        // Starting at 1 skips the header; text with no data rows yields an empty list.
        for (int i = 1; i < rows.Count; i++)
        {
            var row = rows[i];
            var data = new TimeLineData();
            data.role = Cell(row, 0);
            data.direction = Cell(row, 1);
            data.interaction = Cell(row, 2);
            data.soundEffects = ReadSoundEffects(Cell(row, 3));
            data.filePath = Cell(row, 4);
            data.text = Cell(row, 5);
            data.delay = ReadFloat(Cell(row, 6));
            data.animation = Cell(row, 7);
            data.endAnimation = Cell(row, 8);
            datas.Add(data);
        }
        return datas;
    }

    /// <summary>
    /// A row cut short reads its missing cells as empty.
    /// </summary>
    string Cell(string[] row, int index)
    {
        return index < row.Length ? row[index].Trim() : string.Empty;
    }

    List<SoundEffect> ReadSoundEffects(string cell)
    {
        var effects = new List<SoundEffect>();
        // Example: "a:0.5; ;b" gives a with delay 0.5 and b with delay 0, and the blank item
        // between them is skipped.
        foreach (var item in cell.Split(';'))
        {
            if (item.Trim() == string.Empty)
            {
                continue;
            }
            // The delay follows the last colon; with none it is 0.
            int colon = item.LastIndexOf(':');
            var effect = new SoundEffect();
            effect.path = (colon < 0 ? item : item.Substring(0, colon)).Trim();
            // A trailing colon, as in "a:", leaves an empty delay, which ReadFloat reads as 0.
            effect.delay = colon < 0 ? 0 : ReadFloat(item.Substring(colon + 1));
            effects.Add(effect);
        }
        return effects;
    }

    float ReadFloat(string cell)
    {
        // Invariant culture makes "0.5" parse the same under every locale; a blank cell gives 0,
        // while any other non-number makes float.Parse throw.
        return cell.Trim() == string.Empty ? 0 : float.Parse(cell, CultureInfo.InvariantCulture);
    }
}
