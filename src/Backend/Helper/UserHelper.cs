/*
 * Static helpers that build user identifiers: a six-digit zero-padded random number, a display
 * name made of a prefix plus a slice of the device identifier, and a random first name built from
 * a fixed syllable list. Each call draws fresh values from UnityEngine.Random, so repeated calls
 * give different results. CreateUsername simply returns the result of CreateNewFirstName.
 */
using Backend;
using System.Collections.Generic;
using UnityEngine;

namespace Backend.Helper
{
    static class UserHelper
    {
        // =====================================================================================
        // USER NAMING
        // =====================================================================================

        public static string GenerateUserNumber()
        {
            // The int overload of Random.Range excludes its upper bound, so values run from 0 to
            // 999999, and "D6" left-pads them with zeros, e.g. 42 becomes "000042".
            return Random.Range(0, 1000000).ToString("D6");
        }

        public static string GenerateDisplayName()
        {
            var prefix = "Lorviro";

            // The default prefix is replaced by the platform user name only while the local user
            // is authenticated.
            if (UnityEngine.Social.localUser.authenticated)
                prefix = UnityEngine.Social.localUser.userName;


            //Get device ID, cut off number and append
            string deviceID = SystemInfo.deviceUniqueIdentifier;

            // Only the identifier's length is logged, not the identifier itself.
            Debug.Log("SYSTEM INFO UID IS " + deviceID.Length);
            //skipping first few because they all seem to repeat
            if (deviceID.Length < 40)
                return prefix + deviceID.Substring(5, 10);
            else {
          
                // The slice always starts at index 5. A 40-character ID keeps 5 characters and a
                // 64-character ID keeps 29. IDs shorter than 40 take a fixed 10 characters, which
                // needs at least 15 characters.
                return prefix + deviceID.Substring(5, deviceID.Length-35);
            }

            
        }

        public static List<string> GetFirstNameSyllables()
        {
            List<string> returnList = new List<string>();
            returnList.Add("mon");
            returnList.Add("fay");
            returnList.Add("shi");
            returnList.Add("zag");
            returnList.Add("blarg");
            returnList.Add("rash");
            returnList.Add("izen");

            return returnList;
        }

        public static string CreateNewFirstName()
        {
            List<string> firstNameSyllables = GetFirstNameSyllables();
            string nameToReturn = string.Empty;
            // The upper bound is exclusive, so the name gets 2 or 3 syllables, picked with repeats
            // allowed.
            int rand = Random.Range(2, 4);

            //create the main name
            for(int i = 0; i < rand; i++)
                nameToReturn += firstNameSyllables[Random.Range(0, firstNameSyllables.Count)];

            //turn first letter to uppercase
            string firstLetter = string.Empty;
            // The name is never empty at this point because it holds at least two syllables. For
            // example, "zagmon" becomes "Zagmon".
            firstLetter = nameToReturn.Substring(0, 1);
            nameToReturn = nameToReturn.Remove(0, 1);
            firstLetter = firstLetter.ToUpper();
            nameToReturn = firstLetter + nameToReturn;

            //append number at end
            nameToReturn += Random.Range(0, 100).ToString();

            // The suffix runs from 0 to 99 and is not padded, e.g. "Zagmon7" or "Shifay42".
            return nameToReturn;
        }
        
        public static string CreateUsername()
        {
            return CreateNewFirstName();
        }
    }
}
