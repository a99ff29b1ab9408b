/*
 * Describes the fixed set of PRICAT record fields as PricatField entries held in one shared
 * read-only collection. Each entry pairs a numeric Index and a Key with the CLR Type recorded for
 * its values. Display name and description are looked up from string resources on every access
 * rather than stored. The collection's order is the order of GetFields, and Keys exposes that
 * order to PricatDataSourceReader, which uses it to name each CSV column by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace de.BrileTia.Metro.Dialogs.ImportExport.DataSource.EDI
{
    /// <summary>
    /// Immutable once built: all three stored values are set only by the internal constructor, so
    /// instances come only from this assembly. Name and Description are computed on each read by
    /// building a resource key from Key. For Key "GTIN", the key for Name is
    /// "ediPricatFieldGTINName" and the key for Description is "ediPricatFieldGTINDescription".
    /// </summary>
    public sealed class PricatField
    {
        /// <summary>
        /// No argument is checked here, so a null fieldKey or fieldType is stored as given.
        /// </summary>
        internal PricatField(int index, string fieldKey, Type fieldType)
        {
            Index = index;
            Key = fieldKey;
            Type = fieldType;
        }

        /// <summary>
        /// Gets the field index.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Gets the key name of the field.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string Name => StringResourceLoader.Instance.FindString("ediPricatField" + Key + "Name");

        /// <summary>
        /// Gets the description of the field
        /// </summary>
        public string Description => StringResourceLoader.Instance.FindString("ediPricatField" + Key + "Description");

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        public Type Type { get; }
    }

    /// <summary>
    /// Holds the single shared list of PRICAT fields. Because it derives from ReadOnlyCollection,
    /// callers can index and enumerate it but cannot add, remove or replace entries. Lookup is by
    /// position only; nothing maps a Key or an Index to an entry.
    /// </summary>
    public sealed class PricatFieldCollection : ReadOnlyCollection<PricatField>
    {
        /// <summary>
        /// Created once during type initialization, so every use of Instance or Keys sees the same
        /// entries. The private constructor prevents any other instance.
        /// </summary>
        public static readonly PricatFieldCollection Instance = new PricatFieldCollection();

        /// <summary>
        /// The array from GetFields is passed straight to the base and is referenced nowhere else,
        /// so the collection's contents cannot change after construction.
        /// </summary>
        private PricatFieldCollection() : base(GetFields()) { }

        /// <summary>
        /// Yields one Key per entry, in collection order, lazily on each enumeration.
        /// PricatDataSourceReader copies these into a list, so the first CSV column is named
        /// "Satzschluessel", the second "DokumentennummerKatalog", and so on.
        /// </summary>
        public static IEnumerable<string> Keys
        {
            get
            {
                // Reading Instance here triggers the static initializer if it has not yet run, so
                // Keys works even before anything else touches the class.
                foreach (var field in Instance) yield return field.Key;
            }
        }

        /// <summary>
        /// Entries are listed in ascending Index order, but Index skips 86, 87 and 115. From
        /// "Flaeche" on, an entry's Index therefore differs from its position in the collection:
        /// "Flaeche" has Index 88 but sits at position 85. Most types are string, long? or
        /// decimal?. Laenge, Breite and Hoehe use non-nullable decimal. Inserting or reordering
        /// entries here shifts the names that PricatDataSourceReader assigns to every later column.
        /// </summary>
        private static IList<PricatField> GetFields() => new[]{
                new PricatField(1, "Satzschluessel", typeof(string)),
                new PricatField(2, "DokumentennummerKatalog", typeof(string)),
                new PricatField(3, "NachrichtenCode", typeof(long?)),
                new PricatField(4, "Dokumentendatum", typeof(string)),
                new PricatField(5, "LieferantGLN", typeof(long?)),
                new PricatField(6, "LieferantZusPartnerid", typeof(string)),
                new PricatField(7, "KaeufersGLN", typeof(long?)),
                new PricatField(8, "KaeufersZusPartnerid", typeof(string)),
                new PricatField(9, "ProduktgruppenArt", typeof(long?)),
                new PricatField(10, "ProduktgruppeCode", typeof(string)),
                new PricatField(11, "ProduktgruppeText", typeof(string)),
                new PricatField(12, "Positionsnummer", typeof(long?)),
                new PricatField(13, "HandlungsanforderungCode", typeof(long?)),
                new PricatField(14, "VerfuegbarkeitshinweisCode", typeof(long?)),
                new PricatField(15, "GTIN", typeof(long?)),
                new PricatField(16, "LieferantenArtikelnummer", typeof(string)),
                new PricatField(17, "KaeuferArtikelnummer", typeof(string)),
                new PricatField(18, "Groeße1", typeof(string)),
                new PricatField(19, "Groeße2", typeof(string)),
                new PricatField(20, "Farbbezeichnung", typeof(string)),
                new PricatField(21, "FormModellnummer", typeof(string)),
                new PricatField(22, "Zolltarifnummer", typeof(long?)),
                new PricatField(23, "Seriennummer", typeof(string)),
                new PricatField(24, "LieferantArtikelbezeichnung", typeof(string)),
                new PricatField(25, "Ursprungsland", typeof(string)),
                new PricatField(26, "GueltigVon", typeof(string)),
                new PricatField(27, "GueltigBis", typeof(string)),
                new PricatField(28, "ListenpreisEK", typeof(long?)),
                new PricatField(29, "Waehrung", typeof(string)),
                new PricatField(30, "VKPreis", typeof(long?)),
                new PricatField(31, "WaehrungCode", typeof(string)),
                new PricatField(32, "VK", typeof(long?)),
                new PricatField(33, "WaehrungCode2", typeof(string)),
                new PricatField(34, "Mindestbestellmenge", typeof(long?)),
                new PricatField(35, "Maximalbestellmenge", typeof(long?)),
                new PricatField(36, "BestellmengeMaßeinheit", typeof(string)),
                new PricatField(37, "AnzahlVerbrauchereinheiten", typeof(decimal?)),
                new PricatField(38, "Verpackungsart", typeof(string)),
                new PricatField(39, "GTINErsatzartikel", typeof(string)),
                new PricatField(40, "Farbnummer", typeof(string)),
                new PricatField(41, "FormModellbezeichnung", typeof(string)),
                new PricatField(42, "LieferantWarengruppenschluessel", typeof(string)),
                new PricatField(43, "Warengruppenschluessel", typeof(string)),
                new PricatField(44, "DTBWarengruppenschluessel", typeof(string)),
                new PricatField(45, "NummerDerEinkaufsabteilung", typeof(string)),
                new PricatField(46, "PLUText", typeof(string)),
                new PricatField(47, "ErsterBestelltag", typeof(string)),
                new PricatField(48, "LetzterBestelltag", typeof(string)),
                new PricatField(49, "FruehesterLiefertermin1", typeof(string)),
                new PricatField(50, "SpaetesterLiefertermin1", typeof(string)),
                new PricatField(51, "Aktionskennzeichen", typeof(string)),
                new PricatField(52, "Aktionspreis", typeof(decimal?)),
                new PricatField(53, "AktionspreisGueltigVon", typeof(string)),
                new PricatField(54, "AktionspreisGueltigBis", typeof(string)),
                new PricatField(55, "Saisonkennzeichen", typeof(string)),
                new PricatField(56, "Kollektionskennzeichen", typeof(string)),
                new PricatField(57, "MarkeDivision", typeof(string)),
                new PricatField(58, "Geschlecht", typeof(string)),
                new PricatField(59, "SonderPosten", typeof(string)),
                new PricatField(60, "Flaechenartikel", typeof(string)),
                new PricatField(61, "NOS", typeof(string)),
                new PricatField(62, "Kommission", typeof(string)),
                new PricatField(63, "Eigenmarke", typeof(string)),
                new PricatField(64, "Praesens", typeof(string)),
                new PricatField(65, "Laenge", typeof(decimal)),
                new PricatField(66, "Breite", typeof(decimal)),
                new PricatField(67, "Hoehe", typeof(decimal)),
                new PricatField(68, "AbmessungenMasseinheit", typeof(string)),
                new PricatField(69, "Bruttogewicht", typeof(long?)),
                new PricatField(70, "Nettogewicht", typeof(long?)),
                new PricatField(71, "GewichtMasseinheit", typeof(string)),
                new PricatField(72, "HandhabungsvorschriftenCode", typeof(string)),
                new PricatField(73, "HandhabungsvorschriftenText", typeof(string)),
                new PricatField(74, "Bildnummer1", typeof(string)),
                new PricatField(75, "Material", typeof(string)),
                new PricatField(76, "Funktion", typeof(string)),
                new PricatField(77, "Pflegekennzeichen", typeof(string)),
                new PricatField(78, "Design", typeof(string)),
                new PricatField(79, "BTEWarengruppenschluessel", typeof(string)),
                new PricatField(80, "HerstellerGLN", typeof(long?)),
                new PricatField(81, "HerstellerArtikelnummer", typeof(string)),
                new PricatField(82, "HerstellerFarbe", typeof(string)),
                new PricatField(83, "HerstellerGroesse", typeof(string)),
                new PricatField(84, "HerstellerEK", typeof(long?)),
                new PricatField(85, "Preisbasis", typeof(string)),
                new PricatField(88, "Flaeche", typeof(string)),
                new PricatField(89, "Verantwortung", typeof(string)),
                new PricatField(90, "Steuersatz", typeof(decimal?)),
                new PricatField(91, "FedasWarengruppe", typeof(string)),
                new PricatField(92, "Bildnummer2", typeof(string)),
                new PricatField(93, "Bildnummer3", typeof(string)),
                new PricatField(94, "Bildnummer4", typeof(string)),
                new PricatField(95, "BTESaisonkennzeichen", typeof(string)),
                new PricatField(96, "EASWarengruppe", typeof(string)),
                new PricatField(97, "Attribut1Bezeichnung", typeof(string)),
                new PricatField(98, "Attribute1Text", typeof(string)),
                new PricatField(99, "Attribut2Bezeichnung", typeof(string)),
                new PricatField(100, "Attribute2Text", typeof(string)),
                new PricatField(101, "Attribut3Bezeichnung", typeof(string)),
                new PricatField(102, "Attribute3Text", typeof(string)),
                new PricatField(103, "Attribut4Bezeichnung", typeof(string)),
                new PricatField(104, "Attribute4Text", typeof(string)),
                new PricatField(105, "Attribut5Bezeichnung", typeof(string)),
                new PricatField(106, "Attribute5Text", typeof(string)),
                new PricatField(107, "Produktbeschreibung", typeof(string)),
                new PricatField(108, "Kollektionsnummer", typeof(string)),
                new PricatField(109, "Kollektionszusatzkennzeichen", typeof(string)),
                new PricatField(110, "GMN", typeof(string)),
                new PricatField(111, "NachhaltigkeitssiegelCode", typeof(string)),
                new PricatField(112, "NachhaltigkeitssiegelText", typeof(string)),
                new PricatField(113, "SiegelLaufzeitVonBis", typeof(string)),
                new PricatField(114, "Zertifizierungsnummer", typeof(string)),
                new PricatField(116, "BLEWarengruppenschluessel", typeof(string)),
                new PricatField(117, "GeschaeftsmodellVariante", typeof(string)),
            };
    }
}
