/*
 * Holds INI-style settings in memory and reads or writes them as text. Entries before any
 * [section] line go into Values, and each section is a nested Hashtable in Keys, keyed by section
 * name. Parse fills both from a reader, GetValue and SetValue reach into them, and Save writes
 * them back, top-level entries first and then each section with its entries.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using HotFixWrapper.Exceptions;

namespace HotFixWrapper
{
    public class AccessINI
    {

        Hashtable Keys;
        Hashtable Values;

        public AccessINI()
        {
            Keys = new Hashtable();
            Values = new Hashtable();
        }

        public AccessINI(TextReader tr)
        {
            Keys = new Hashtable();
            Values = new Hashtable();
            Parse(tr);
        }


        public string GetValue(string Key, string ValueName)
        {
            // A missing section yields null from the Hashtable indexer, which is reported as
            // KeyDoesntExistException rather than returned.
            Hashtable ValuesInner = (Hashtable)Keys[Key];
            if (ValuesInner != null)
            {
                if (ValuesInner.ContainsKey(ValueName))
                {
                    return (string)ValuesInner[ValueName];
                }
                throw new ValueDoesntExistException();
            }
            throw new KeyDoesntExistException();
        }

        public string GetValue(string ValueName)
        {
            if (Values.ContainsKey(ValueName))
            {
                return (string)Values[ValueName];
            }
            else throw new ValueDoesntExistException();
        }

        private bool KeyExists(string KeyName)
        {
            return Keys.Contains(KeyName);
        }

        private bool ValueExists(string KeyName, string ValueName)
        {
            Hashtable CurrentKey = (Hashtable)Keys[KeyName];
            if (CurrentKey != null)
                return CurrentKey.Contains(ValueName);
            else throw new KeyDoesntExistException();
        }

        private bool ValueExists(string ValueName)
        {
            return Values.Contains(ValueName);
        }


        public void SetValue(string Key, string ValueName, string Value)
        {
            // Sets or replaces an entry only inside an existing section, so AddKey must run first
            // for a new one.
            Hashtable ValuesInner = (Hashtable)Keys[Key];
            if (ValuesInner != null)
                ValuesInner[ValueName] = Value;
            else throw new KeyDoesntExistException();
        }

        public void SetValue(string ValueName, string Value)
        {
            Values[ValueName] = Value;
        }

        public void AddKey(string NewKey)
        {
            Hashtable ht = new Hashtable();
            // Assigning by index replaces any existing section of that name with an empty one,
            // dropping its entries.
            Keys[NewKey] = ht;
        }

        public void Save(TextWriter sw)
        {
            // Hashtable enumeration order is not insertion order, so entries and sections may be
            // saved in a different order than they were read.
            IDictionaryEnumerator e = Values.GetEnumerator();
            while (e.MoveNext())
                sw.WriteLine("{0} = {1}", e.Key, e.Value);

            e = Keys.GetEnumerator();
            while (e.MoveNext())
            {
                Hashtable ht = (Hashtable)e.Value;
                IDictionaryEnumerator e2 = ht.GetEnumerator();
                sw.WriteLine("[{0}]", e.Key);
                while (e2.MoveNext())
                    sw.WriteLine("{0} = {1}", e2.Key, e2.Value);
            }
        }

        /// <summary>
        /// Reads line by line. Blank lines and lines starting with ';' are skipped, a '[' line
        /// opens a section, and any other line must hold '='. A later line for the same name
        /// overwrites the earlier one, and a repeated section header continues the same section.
        /// </summary>
        private void Parse(TextReader sr)
        {
            Hashtable sec = null;
            int Start, End;
            string Key, Value;
            string line;
            while (null != (line = sr.ReadLine()))
            {
                Start = 0;
                while (Start < line.Length && Char.IsWhiteSpace(line, Start))
                    ++Start;
                if (Start >= line.Length) //Comment, EOL 
                    continue;
                if (line[Start] == ';') // Comment 
                    continue;
                if (line[Start] == '[')
                { // Key 
                    // A header with no closing bracket, or with text after it other than a ';'
                    // comment, throws InvalidInputException.
                    End = line.IndexOf(']', Start);
                    if (End == -1)
                        throw new InvalidInputException();

                    String KeyStr = line.Substring(Start + 1, End - Start - 1).Trim();

                    if (!Keys.ContainsKey(KeyStr))
                    {
                        AddKey(KeyStr);
                    }

                    sec = (Hashtable)Keys[KeyStr];

                    //ignore the rest of the EOL 
                    while (line.Length > ++End && Char.IsWhiteSpace(line, End)) ;
                    // The loop above steps past ']' and any spaces, and whatever remains must
                    // begin a comment; for "[Main] ; note" End stops on ';'.
                    if (line.Length > End)
                    {
                        if (line[End] != ';')
                            throw new InvalidInputException();
                    }
                }
                else
                {
                    //Value 
                    End = line.IndexOf('=', Start);
                    if (End == -1)
                        throw new InvalidInputException();
                    Key = line.Substring(Start, End - Start).Trim();
                    // Get non-comment part of the line 
                    Start = ++End; //line starting after '=' 
                    // The value ends at the first ';' after '=', so "name = a ; note" stores name
                    // as "a".
                    if ((End = line.IndexOf(';', End)) != -1)
                        Value = line.Substring(Start, End - Start).Trim();
                    else
                        Value = line.Substring(Start).Trim();
                    if (sec != null)
                    {
                        sec[Key] = Value;
                    }
                    else
                    {
                        Values[Key] = Value;
                    } 
                }
            }
        }

        public void WriteToINIFile(string message, string outputFile)
        {
            // Appends one raw line to the file, creating it if needed; it writes only the message,
            // not the settings held in memory.
            StreamWriter w = File.AppendText(outputFile);
            w.WriteLine(message);
            w.Flush();
            w.Close();
        }
    }
}
