/*
 * Holds 23 fixed name strings in a public static array that other code reads by index.
 */
using UnityEngine;

public static class Names
{
    public static string[] PlayerNames = new string[]
    {
        "Macaron",
        "Mini",
        "Bacterion",
        "Mitosias",
        "Bazillor",
        "Bacteriox",
        "Nanou",
        "aMobi",
        "Plancton",
        "Amobia",
        "Noxiye",
        "Cello",
        "Shroomie",
        "Chlorella",
        "Virux",
        "Rectix",
        "Pestantos",
        "Granarium",
        "Salmonelly",
        "Malarion",
        "X-Devil",
        "T-Virus",
        "Cholaris"
    };
}
