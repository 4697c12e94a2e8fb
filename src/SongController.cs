/*
 * Loads song text resources into a static list and turns one song's JSON score into verses of
 * playable notes. LoadSongDatas must run first, and song id n then sits at index n - 1. GetSong
 * reads each verse twice. The second-hand score becomes a flat list of note strings. The
 * first-hand pass then walks that list, giving each first-hand note as many entries as its rhythm
 * code is worth in GetCountNoteInCode.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class SongData
{
    public int id_song;
    public bool isOpen;
    public bool isAds;
    public bool isCristals;
    public int stars;
    public int price_song;
    public string name_singer;
    public string name_song;
    public string song_data;
}

public static class SongController
{
    /// <summary>
    /// Filled in id order starting at id 1 and never cleared, so calling LoadSongDatas twice
    /// appends a second copy of every song.
    /// </summary>
    public static List<SongData> listLoadedSongDatas = new List<SongData>();

    public static void LoadSongDatas()
    {
        // Loading stops at the first missing or empty resource, so ids stay contiguous and nothing
        // after a gap is loaded; at most 284 songs are read.
        for (int i = 1; i <= 284; i++)
        {
            TextAsset sheet = Resources.Load("Song_" + i) as TextAsset;

            if (!sheet)
            {
                Debug.Log("Такого уровня нету " + i);
                return;
            }

            if (string.IsNullOrEmpty(sheet.text))
            {
                Debug.Log("Такого уровня нету " + i);
                return;
            }

            string[] _sheet_parts = sheet.text.Split(new string[] { "<>" }, System.StringSplitOptions.RemoveEmptyEntries);

            // Removes all whitespace and backslashes, turns semicolons into commas, and drops the
            // "+" joins, so a score written in pieces collapses into one string. For example
            // "1[Q]" +, newline, "2[Q]" becomes "1[Q]2[Q]". Spaces inside JSON strings are removed
            // too.
            string sheet_body = _sheet_parts[1].Replace(";", ",").Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\\", string.Empty).Replace("\"+\"", string.Empty);


            // The header holds the singer before "^" and the song name after it; both parts must
            // exist or the indexing below throws.
            string[] names = _sheet_parts[0].Split(new string[] { "^" }, System.StringSplitOptions.RemoveEmptyEntries);


            SongData data_song = new SongData();
            data_song.id_song = i;
            data_song.name_singer = names[0];
            data_song.name_song = names[1];
            data_song.song_data = sheet_body;

            listLoadedSongDatas.Add(data_song);
        }
    }

    /// <summary>
    /// Returns verses keyed from 0 in the order of the "musics" array; _id is 1-based and reads the
    /// loaded list at _id - 1.
    /// </summary>
    public static Dictionary<int, VerseOf> GetSong(int _id)
    {
        // Declared once for all verses but cleared for each one, so key_list in the first-hand
        // pass only indexes the current verse's second-hand entries.
        List<string> listCodesToNote = new List<string>();
        string[] split_chars = { "," };
        Dictionary<int, VerseOf> dict_verses = new Dictionary<int, VerseOf>();
        JsonData data = JsonMapper.ToObject(listLoadedSongDatas[_id - 1].song_data);

        for (int i = 0; i < data["musics"].Count; i++) //Куплет
        {
            // scores[1] is the second-hand score. It is built before the first-hand score because
            // the first-hand pass consumes this list.
            string second_hand_scores = data["musics"][i]["scores"][1].ToString();
            second_hand_scores = second_hand_scores.Replace(";", ",");

            string[] _second_hand_chars = second_hand_scores.Split(split_chars, System.StringSplitOptions.RemoveEmptyEntries);
            listCodesToNote.Clear();

            for (int k = 0; k < _second_hand_chars.Length; k++)
            {
                string main = "empty";
                string code = "U";

                int _start_code = _second_hand_chars[k].IndexOf("[");

                if (_start_code != -1)
                {
                    int _end_code = _second_hand_chars[k].IndexOf("]", _start_code);

                    code = _second_hand_chars[k].Substring(_start_code + 1, _end_code - _start_code - 1);
                    main = _second_hand_chars[k].Substring(0, _start_code);
                }

                // A float lets "M" be worth half a slot; the loop below still runs once for 0.5
                // because 0 < 0.5.
                float notesCount = 0;
                if (code.Length == 1)
                {
                    notesCount = GetCountNoteInCode(code);
                }

                if (code.Length == 2)
                {
                    notesCount += GetCountNoteInCode(code.Substring(0, 1));
                    notesCount += GetCountNoteInCode(code.Substring(1, 1));
                }

                if (code.Length == 3)
                {
                    notesCount += GetCountNoteInCode(code.Substring(0, 1));
                    notesCount += GetCountNoteInCode(code.Substring(1, 1));
                    notesCount += GetCountNoteInCode(code.Substring(2, 1));
                }

                // The first slot carries the token's note text and the rest get empty strings. For
                // example "C4[K]" yields "C4" and then "". "C4[KM]" counts 2 + 0.5 = 2.5, which
                // gives three entries.
                for (int p = 0; p < notesCount; p++)
                {
                    if (p == 0)
                    {
                        listCodesToNote.Add(main);
                    }
                    else
                    {
                        listCodesToNote.Add(string.Empty);
                    }
                }
            }


            List<Note> _notes = new List<Note>();

            VerseOf verse = new VerseOf();
            int key_list = 0;

            // speed must be an integer string. The camera speed is set once per verse, so the last
            // verse's speed is the one left in place.
            verse.baseBeats = data["musics"][i]["baseBeats"].ToString();
            verse.speed = int.Parse(data["musics"][i]["speed"].ToString());
            Core.GetInstance().mc_MoveCamera.SetSpeedBeats(verse.speed);
            verse.id = i;

            string first_hand_scores = data["musics"][i]["scores"][0].ToString();
            first_hand_scores = first_hand_scores.Replace(";", ",");
            string[] main_array = first_hand_scores.Split(split_chars, System.StringSplitOptions.RemoveEmptyEntries); //1 куплет

            int count_m_code = 0;

            string bracket = string.Empty;

            for (int k = 0; k < main_array.Length; k++)
            {
                Note _note = new Note();

                string code = "U";

                // A "(...)" group holds several first-hand notes split by ".", with an optional
                // pause before "(". For example "0.5(A.B)[Q]" gives a delay of 0.5 and notes A and
                // B. An empty pause counts as 0.
                if (main_array[k].Contains("("))
                {
                    int _start_bracket = main_array[k].IndexOf("(");
                    int _end_bracket = main_array[k].IndexOf(")", _start_bracket);

                    bracket = main_array[k].Substring(_start_bracket + 1, _end_bracket - _start_bracket - 1);

                    string _pause = main_array[k].Substring(0, _start_bracket);

                    if (string.IsNullOrEmpty(_pause)) { _pause = "0"; }

                    _note.time_delay_for_firsthand_notes = float.Parse(_pause, System.Globalization.CultureInfo.InvariantCulture);

                    string[] bracket_split = bracket.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
                    for (int h = 0; h < bracket_split.Length; h++)
                    {
                        _note.listNotesFirstHand.Add(bracket_split[h]);
                    }
                }

                int _start_code = main_array[k].IndexOf("[");
                if (_start_code != -1)
                {
                    int _end_code = main_array[k].IndexOf("]", _start_code);

                    code = main_array[k].Substring(_start_code + 1, _end_code - _start_code - 1);

                    // Without a "(" group, the text before "[" is the token's single first-hand
                    // note.
                    if (!main_array[k].Contains("("))
                    {
                        _note.listNotesFirstHand.Add(main_array[k].Substring(0, _start_code));
                    }
                }
                else //Такт
                {
                    // A token with no "[...]" is used whole as the code; unless it had a "("
                    // group, it adds no first-hand note.
                    code = main_array[k];
                }

                _note.cod = code;

                // As in the second-hand pass, a code longer than 3 characters takes no slots.
                float notesCount = 0;
                if (code.Length == 1)
                {
                    notesCount = GetCountNoteInCode(code);
                }

                if (code.Length == 2)
                {
                    notesCount += GetCountNoteInCode(code.Substring(0, 1));
                    notesCount += GetCountNoteInCode(code.Substring(1, 1));
                }

                if (code.Length == 3)
                {
                    notesCount += GetCountNoteInCode(code.Substring(0, 1));
                    notesCount += GetCountNoteInCode(code.Substring(1, 1));
                    notesCount += GetCountNoteInCode(code.Substring(2, 1));
                }


                // Each slot takes the next second-hand entry, so the first-hand slot total must
                // not exceed the entries built above. Consecutive "M" tokens share entries: the
                // first, third and so on take one, and the second, fourth and so on take none. Any
                // other code that takes a slot resets the run.
                for (int l = 0; l < notesCount; l++)
                {
                    if (code != "M")
                    {
                        _note.listSecondNotes.Add(new SecondHandNote(listCodesToNote[key_list]));
                        key_list++;
                        count_m_code = 0;
                    }

                    if (code == "M" && (count_m_code % 2 == 0))
                    {
                        _note.listSecondNotes.Add(new SecondHandNote(listCodesToNote[key_list]));
                        key_list++;
                    }
                }

                if (code == "M")
                {
                    count_m_code++;
                }

                _notes.Add(_note);
            }

            verse.listFirstHand = _notes;
            dict_verses.Add(i, verse);
        }

        return dict_verses;

    }

    /// <summary>
    /// Maps a rhythm code to its slot count: "M" is 0.5, "K" is 2, "KM" is 3 and "J" is 4. Anything
    /// else, including "U", is 1.
    /// </summary>
    public static float GetCountNoteInCode(string _code)
    {
        float notesCount = 1;

        if (_code == "M") { notesCount = 0.5f; }
        else if (_code == "K") { notesCount = 2; }
        else if (_code == "KM") { notesCount = 3; }
        else if (_code == "J") { notesCount = 4; }

        return notesCount;
    }
}
