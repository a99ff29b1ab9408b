/*
 * Reads CSV files from one directory, either loose or inside zip archives, groups their rows by
 * GTIN and compares the most frequent file value of each attribute with the current PIM data for a
 * chosen country. Execute collects the options and then calls Prepare. Prepare opens every reader
 * through OpenFiles and makes two passes over them with WithFileLines. PrepareGTINFilter counts
 * the GTINs and keeps only those found in the PIM, and the second pass fills one FileVariations
 * per kept GTIN. The query from GetSelectPimDataSetBuilder then feeds either
 * WriteRecommendedToFile or ShowImportDialog.
 */
using de.BrileTia.Core;
using de.BrileTia.Core.IO;
using de.BrileTia.Core.Logging;
using de.BrileTia.Core.Util;
using de.BrileTia.Data;
using de.BrileTia.Data.SQL.Builder;
using de.BrileTia.Eventshops.Dialogs;
using de.BrileTia.LogonSecurity;
using de.BrileTia.PIM.Objects;
using de.BrileTia.PIM.Tools.VerkauferdatenImport.Dialog;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Documents;

namespace de.BrileTia.PIM.Tools.VerkauferdatenImport
{
    /// <summary>
    /// Tool entry point. It needs a database connection, a user and WPF, because it queries the PIM
    /// and may open a WPF dialog.
    /// </summary>
    class VerkauferdatenImportTool : ToolBase
    {
        public override string Name => "VerkauferdatenImport";
        public override bool RequiresDBConnection => true;
        public override bool RequiresUser => true;
        public override bool RequiresWPF => true;

        /// <summary>
        /// Asks for the inputs in a fixed order: source directory, output mode, target file (only
        /// in File mode), GTIN filter flag and country. It returns false as soon as a prompt yields
        /// an empty path or no country, and true once the output has been produced.
        /// </summary>
        public override bool Execute(bool isCommandLineStart, string[] args)
        {
            string sourcePath = CommandLineHelper.SelectDirectory(null, "dir", "Quellpfad mit CSV-Dateien");
            if (string.IsNullOrEmpty(sourcePath))
                return false;

            WriteToFileOrShowDialog option = CommandLineHelper.SelectEnum<WriteToFileOrShowDialog>("writeordialog", "Ergebnisse in Datei schreiben oder Dialog anzeigen.");

            string writeToFilePath = null;
            if (option == WriteToFileOrShowDialog.File)
            {
                // The suggested default is a file in the Downloads folder under the HOMEPATH
                // environment variable; the user can pick another path.
                writeToFilePath = CommandLineHelper.SelectFile(
                    Path.Combine(Environment.GetEnvironmentVariable("HOMEPATH"), "Downloads", "VerkauferdatenImportRecommendations.csv")
                    , false, "writeToFilePath", "Zieldatei");

                if (string.IsNullOrEmpty(writeToFilePath))
                    return false;
            }

            // The flag counts as set when the key is merely present on the command line, whatever
            // its value. Because of short-circuiting, the interactive question is asked only when
            // the key is absent.
            bool onlyWithUsesInMultipleFiles = CommandLineArgument.ParsedCommands.ContainsKey("onlyWithUsesInMultipleFiles") || CommandLineHelper.EnterBool("Nur GTINs verarbeiten, welche in mindestens zwei Dateien vorkommen");

            Land land = CommandLineHelper.SelectLand("land", "Länderbezeichnung oder Alpha2Code");
            if (land == null)
                return false;

            // All files are fully read here, before the data-set query is built. The keys of
            // varGroups are therefore only GTINs that already exist in the PIM.
            Dictionary<long, FileVariations> varGroups = Prepare(sourcePath, onlyWithUsesInMultipleFiles);

            // The null-forgiving operator is justified because a null country returned above.
            var pimDataSetSelect = GetSelectPimDataSetBuilder(varGroups, land!.ID);

            switch (option)
            {
                case WriteToFileOrShowDialog.File:
                    // writeToFilePath is non-empty here, since File mode returned early on an
                    // empty path.
                    WriteRecommendedToFile(varGroups, pimDataSetSelect, writeToFilePath!);
                    return true;

                case WriteToFileOrShowDialog.Dialog:
                    ShowImportDialog(varGroups, pimDataSetSelect);
                    return true;

                default:
                    Console.WriteLine($"Bad option! {option}");
                    return false;
            }
        }

        /// <summary>
        /// Accepts null and then does nothing, so callers can pass an out list that was never
        /// assigned.
        /// </summary>
        private void DisposeDisposabeItems(IEnumerable<IDisposable> items)
        {
            if (items == null)
                return;

            foreach (var item in items)
                item.Dispose();
        }

        /// <summary>
        /// Builds one SELECT over Artikel joined with ArtikelVariation, restricted to the GTINs in
        /// varGroups. Every attribute column is a scalar subquery aliased onto a PimDataSet
        /// property, so each result row maps straight onto one PimDataSet.
        /// </summary>
        private SelectBuilder GetSelectPimDataSetBuilder(Dictionary<long, FileVariations> varGroups, long landID)
        {
            var selectPimSetName = "Name";

            // Article-level attributes (MM1 to MM6) are looked up through
            // ArtikelBase/ArtikelMerkmal, and variation-level ones (MM7, MM9) through
            // ArtikelVariation/VariationsMerkmal. The type IDs are not in column order: MM1 uses
            // 2, MM2 uses 3 and MM3 uses 1.
            SelectBuilder selectPimSetBuilder = new SelectBuilder
            {
                Fields = new FieldCollection
                {
                    Field.FromMappableObject<ArtikelVariation,PimDataSet>(nameof(PimDataSet.GTIN)),
                    Field.FromMappableObject<ArtikelBase,PimDataSet>(selectPimSetName,nameof(PimDataSet.ArtikelName)),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM1HauptgruppeKT), 2, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM1HauptgruppeLT), 2, true),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM2WarengruppeKT), 3, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM2WarengruppeLT), 3, true),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM3KT), 1, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM3LT), 1, true),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM4KT), 4, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM4LT), 4, true),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM5KT), 5, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM5LT), 5, true),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM6FarbeKT), 6, false),
                    GetSubquery<ArtikelBase, ArtikelMerkmal>(nameof(PimDataSet.MM6FarbeLT), 6, true),
                    GetSubquery<ArtikelVariation, VariationsMerkmal>(nameof(PimDataSet.MM7GroesseKT), 7, false),
                    GetSubquery<ArtikelVariation, VariationsMerkmal>(nameof(PimDataSet.MM7GroesseLT), 7, true),
                    GetSubquery<ArtikelVariation, VariationsMerkmal>(nameof(PimDataSet.MM9SaisonKT), 8, false),
                    GetSubquery<ArtikelVariation, VariationsMerkmal>(nameof(PimDataSet.MM9SaisonLT), 8, true),
                    Field.FromMappableObject<ArtikelVariation, PimDataSet>("Lieferantfarbe",nameof(PimDataSet.Lieferantenfarbe)),
                },
                From = JoinBuilder.FromMappableRelation<Artikel, ArtikelVariation>(),
                Where = InBuilder<long>.CreateFromMappableObject<ArtikelVariationBase>("GTIN", varGroups.Select(i => i.Value.GTIN), true)
            };

            // The local function below is only used while the field list above is built.
            return selectPimSetBuilder;

            // Builds a correlated subquery for one attribute type. localized=false yields the
            // short text and true yields the long text. Limit One keeps the subquery scalar, and
            // with no ordering given, the database decides which row is returned when several
            // attributes of the type match.
            SubqueryField GetSubquery<TArtOrVar, THasMerkmal>(string nameofTargetProperty, long mmTypeID, bool localized)
                where TArtOrVar : IDObject
                where THasMerkmal : HasMerkmalBase
            {
                AndWhere where = new AndWhere
                {
                    // Correlates the subquery with the outer row: the attribute link's ForeignKey
                    // must equal the ID of the outer article or variation.
                    FieldComparer.FromMappableObject<THasMerkmal, TArtOrVar>("ForeignKey", Operator.Equal, "ID"),
                    FieldValueComparer.FromMappableObject<Merkmal>("MerkmalTypeID", Operator.Equal, mmTypeID, true)
                };

                SelectBuilder select = new SelectBuilder
                {
                    Where = where,
                    Limit = Limit.One
                };

                // The long text needs the string table for the chosen country. The short text
                // comes from the Merkmal row itself.
                if (localized)
                {
                    //Nicht lokalisierten Namen bevorzugen, sonst Text im gewählten Land
                    select.Fields = new If
                    {
                        Condition = IsNull.FromMappableObject<Merkmal>("NonLocalizedName", true, true),
                        TrueValue = Field.FromMappableObject<Merkmal>("NonLocalizedName", true),
                        FalseValue = Field.FromMappableObject<PIMString>("Value", true)
                    };
                    select.From = new JoinBuilder
                    {
                        Left = JoinBuilder.FromMappableRelation<THasMerkmal, Merkmal>(),
                        Join = Join.Left,
                        Right = TableName.FromMappableObject<PIMString>(),
                        // The land belongs to the join condition: in the WHERE it would drop the
                        // Merkmale without a string row in that land.
                        On = new AndWhere
                        {
                            FieldComparer.FromMappableObject<Merkmal, PIMString>("StringSetID", Operator.Equal, "IDStringSet"),
                            FieldValueComparer.FromMappableObject<PIMString>("IDLand", Operator.Equal, landID, true)
                        }
                    };
                }
                else
                {
                    // The short text is the ShortCutIM32 column, so no string table join is
                    // needed.
                    select.Fields = Field.FromMappableObject<Merkmal>("ShortCutIM32", true);
                    select.From = JoinBuilder.FromMappableRelation<THasMerkmal, Merkmal>();
                }

                // The alias names the PimDataSet property that receives the subquery's value when
                // rows are mapped.
                return new SubqueryField
                {
                    Select = select,
                    Alias = new MappableFieldReference<PimDataSet>(nameofTargetProperty, false)
                };
            }
        }

        /// <summary>
        /// Creates a reader for each .csv file directly in dir and for each .csv entry inside each
        /// .zip file there. Archives go to the out list, because their entry readers read from them
        /// and the archives must stay open until reading ends.
        /// </summary>
        private List<CSVReader> OpenFiles(string dir, out List<IDisposable> additionalObjectsToDispose)
        {
            Console.WriteLine("Dateien öffnen...");
            List<CSVReader> readers = new List<CSVReader>();
            // Assigned before the try, so the out parameter has a value even when opening fails.
            additionalObjectsToDispose = new List<IDisposable>();
            try
            {
                foreach (string fileToLoad in Directory.EnumerateFiles(dir))
                {
                    if (fileToLoad.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        readers.Add(new CSVStreamReader(File.OpenRead(fileToLoad), fileToLoad));
                    }
                    if (fileToLoad.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        // The archive is registered for disposal immediately, before its entries
                        // are enumerated, so a failure inside the loop still releases it.
                        var archive = ZipFile.OpenRead(fileToLoad);
                        additionalObjectsToDispose.Add(archive);
                        foreach (var entry in archive.Entries)
                        {
                            if (entry.FullName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                            {
                                readers.Add(new CSVZipEntryReader(entry, fileToLoad));
                            }
                        }
                    }
                }

                Console.WriteLine($"{readers.Count} Dateien geöffnet");
                return readers;
            }
            catch
            {
                // On any failure, everything opened so far is released before the exception is
                // rethrown.
                DisposeDisposabeItems(readers);
                DisposeDisposabeItems(additionalObjectsToDispose);
                throw;
            }
        }

        /// <summary>
        /// First pass: PrepareGTINFilter builds the GTIN filter. Second pass: every line with a
        /// kept GTIN adds its attribute values to that GTIN's FileVariations. Readers, archives and
        /// the string store are released in the finally block, whether or not reading succeeded.
        /// </summary>
        private Dictionary<long, FileVariations> Prepare(string dir, bool onlyWithUsesInMultipleFiles)
        {
            CommandLineHelper.WriteSeperator("Vorbereiten");

            List<CSVReader> readers = new List<CSVReader>();
            List<IDisposable> additionalObjectsToDispose = null;

            StringRefStore stringRefStore = new StringRefStore();
            try
            {
                readers = OpenFiles(dir, out additionalObjectsToDispose);

                var existingGTINs = PrepareGTINFilter(readers, onlyWithUsesInMultipleFiles);

                CommandLineHelper.WriteSeperator("Daten lesen");
                Console.WriteLine("Lese und gruppiere Daten...");

                var groups = new Dictionary<long, FileVariations>();

                // The context is one FileReference per reader, created from the reader's file name
                // and shared by all lines of that reader.
                WithFileLines(readers, r => new FileReference(r.FileName), (fileReference, gtin, line) =>
                {
                    // PrepareGTINFilter always returns a set, so this check drops every GTIN not
                    // found in the PIM. With the flag set, it also drops GTINs that were not in at
                    // least two files.
                    if (existingGTINs != null && !existingGTINs.Contains(gtin))
                        return;

                    if (!groups.TryGetValue(gtin, out FileVariations variations))
                    {
                        variations = new FileVariations(gtin);
                        groups.Add(gtin, variations);
                    }

                    // Called once per matching line, not once per file, so repeated lines in one
                    // file add repeated references.
                    variations.AddReference(fileReference);

                    foreach (var val in variations.ValuesInFiles) //z.B.ArtikelName oder MM1LT etc.pp
                    {
                        if (!line.TryGet(val.ColumnNumber, out string value)) //Suche Wert aus geladener Zeile heraus
                            continue;

                        // Values are normalised before the emptiness check, so the check and the
                        // later comparison with PIM data both see the normalised form.
                        value = val.NormaliseValue(value);

                        // Blank values and a lone "-" are not stored as candidates.
                        if (string.IsNullOrWhiteSpace(value) || value == "-")
                            continue;

                        // The value passes through the string store's indexer before it is stored.
                        val.AddIfValid(fileReference, stringRefStore[value]); //Speichere mögliche neue Werte
                    }
                }
                );

                return groups;
            }
            finally
            {
                DisposeDisposabeItems(readers);
                DisposeDisposabeItems(additionalObjectsToDispose);
                // The store is cleared once grouping is done; the returned groups do not use the
                // store afterwards.
                stringRefStore.Clear();
                stringRefStore = null;
            }
        }

        /// <summary>
        /// Counts GTINs across all files and queries the PIM for either all GTINs or only those in
        /// two or more files. It returns the GTINs the PIM actually contains. Example: GTIN 4001
        /// appears twice in file A and once in file B. A's first line adds it to A's set and to
        /// allGTINs, A's second line stops early, and B's line fails on allGTINs.Add and so marks
        /// it as multiple. The row total is 3.
        /// </summary>
        private HashSet<long> PrepareGTINFilter(IEnumerable<CSVReader> reader, bool onlyWithUsesInMultipleFiles)
        {
            CommandLineHelper.WriteSeperator("GTIN-Filter vorbereiten");

            Console.WriteLine("Suche vorhandene GTINs in Dateien...");
            HashSet<long> allGTINs = new HashSet<long>();
            HashSet<long> gtinsWithMutipleUses = new HashSet<long>();
            int totalRowsWithGTINs = 0;

            WithFileLines(
                reader,
                s => new HashSet<long>(),
                (gtinsInCurrentFile, gtin, line) =>
                {
                    totalRowsWithGTINs++;
                    if (!gtinsInCurrentFile.Add(gtin))
                        return;//GTIN ist bereits vorhanden in aktueller Datei

                    if (!allGTINs.Add(gtin))
                        gtinsWithMutipleUses.Add(gtin);//GTIN wurde bereits in anderer Datei verwendet

                }
            );

            Console.WriteLine();
            Console.WriteLine($"Datensätze mit GTINs:                {totalRowsWithGTINs}");
            Console.WriteLine($"Eindeutige GTINs:                    {allGTINs.Count}");
            // With zero GTINs, the double division gives NaN instead of throwing, and NaN is
            // printed.
            Console.WriteLine($"GTINs in mehreren Dateien verwendet: {gtinsWithMutipleUses.Count} ({(double)gtinsWithMutipleUses.Count / allGTINs.Count:P1})");
            Console.WriteLine($"GTINs nur in einer Datei verwendet:  {allGTINs.Count - gtinsWithMutipleUses.Count} ({(double)(allGTINs.Count - gtinsWithMutipleUses.Count) / allGTINs.Count:P1})");

            HashSet<long> gtinsToQuery;

            if (onlyWithUsesInMultipleFiles)
            {
                Console.WriteLine("Suche mehrfach verwendete GTINs in PIM...");
                gtinsToQuery = gtinsWithMutipleUses;
            }
            else
            {
                Console.WriteLine("Suche mehrfach und einfache verwendete GTINs in PIM...");
                gtinsToQuery = allGTINs;
            }

            HashSet<long> gtinsInPim = new HashSet<long>();

            // Only GTINs present in the PIM come back. Rows whose GTIN is null are ignored.
            ConnectionBase.SqlExecuteMap(
            new SelectBuilder()
            {
                Fields = Field.FromMappableObject<ArtikelVariation>(nameof(ArtikelVariation.GTIN), true),
                From = TableName.FromMappableObject<ArtikelVariation>(),
                Where = InBuilder<long>.CreateFromMappableObject<ArtikelVariationBase>(nameof(ArtikelVariation.GTIN), gtinsToQuery, true)
            },
            (ArtikelVariationBase item) =>
            {
                if (item.GTIN != null)
                    gtinsInPim.Add(item.GTIN.Value);

                return true;
            });

            Console.WriteLine($"GTINs in PIM gefunden:               {gtinsInPim.Count}/{gtinsToQuery.Count} ({(double)gtinsInPim.Count / gtinsToQuery.Count:P1})");
            Console.WriteLine($"GTINs nicht in PIM gefunden:         {gtinsToQuery.Count - gtinsInPim.Count}/{gtinsToQuery.Count} ({(double)(gtinsToQuery.Count - gtinsInPim.Count) / gtinsToQuery.Count:P1})");

            return gtinsInPim;
        }

        /// <summary>
        /// Loads one PimDataSet per matching variation and pairs it with its FileVariations by
        /// GTIN. It then shows the import dialog modally.
        /// </summary>
        private void ShowImportDialog(Dictionary<long, FileVariations> varGroups, SelectBuilder pimDataSetSelect)
        {
            CommandLineHelper.WriteSeperator("Import Dialog");

            Console.WriteLine("Lade PIM-Daten...");

            List<ImportDialogDataRow> importDialogDataRows = new List<ImportDialogDataRow>();
            // Pre-sizing to the group count avoids regrowing the list when each GTIN yields one
            // row.
            importDialogDataRows.Capacity = varGroups.Count;

            ConnectionBase.SqlExecuteMap(pimDataSetSelect,
                (PimDataSet ds) =>
                {
                    // The query is restricted to the keys of varGroups, so the lookup finds an
                    // entry for each returned GTIN.
                    FileVariations variations = varGroups[ds.GTIN];
                    var dialogDataRow = new ImportDialogDataRow(ds, variations);
                    importDialogDataRows.Add(dialogDataRow);

                    return true;
                });


            Console.WriteLine("Öffne Dialog...");
            // Runs on the application's dispatcher thread, since WPF windows must be created
            // there. ShowDialog blocks until the dialog closes.
            App.Current.Invoke(() =>
            {
                ImportDialog dlg = new ImportDialog(importDialogDataRows);
                dlg.ShowDialog();
            });
        }

        /// <summary>
        /// Iteratates over all lines in all files with gtin found.
        /// </summary>
        private void WithFileLines<TContext>(IEnumerable<CSVReader> readers, Func<CSVReader, TContext> getContext, Action<TContext, long, List<string>> action)
        {
            // Opens each reader, creates its context once, and reads until ReadNextLine returns
            // null. Lines without a GTIN column, or whose GTIN does not parse as a long, are
            // skipped without notice.
            foreach (var reader in readers)
            {
                reader.OpenAndLogAccess();

                // With no context factory, the context is default(TContext), for example null for
                // reference types.
                TContext context = getContext != null ? getContext(reader) : default;

                while (true)
                {
                    var line = reader.ReadNextLine();
                    if (line == null)
                        break;

                    // Parsing into a long drops leading zeros, so "04001234567890" and
                    // "4001234567890" become the same key 4001234567890.
                    if (line.TryGet(ColumnIndex.GTIN, out string content) && long.TryParse(content, out long gtin))
                    {
                        action(context, gtin, line);
                    }
                }
            }
        }

        private void WithFileLines(IEnumerable<CSVReader> readers, Action<long, List<string>> action)
        {
            // Adapts the two-argument callback by running the generic version with a null object
            // context.
            WithFileLines<object>(readers, null, (c, g, l) => action(g, l));
        }

        /// <summary>
        /// Writes a CSV with a header and one row per PIM data set. Each row holds the GTIN, the
        /// two reference counts, then a PIM/new value pair for each of the 18 attributes, giving 39
        /// columns that match the 39 header names.
        /// </summary>
        private void WriteRecommendedToFile(Dictionary<long, FileVariations> varGroups, SelectBuilder pimDataSetSelect, string filePath)
        {
            CommandLineHelper.WriteSeperator("Ergebnisse speichern");

            Console.WriteLine("Schreibe Datei " + filePath + "...");

            // The progress stays indeterminate until the first row arrives, then counts up toward
            // the number of GTIN groups.
            var progress = new PimConsoleProgress(varGroups.Count) { IsIndeterminate = true };
            try
            {
                // FileMode.Create overwrites an existing file, and UTF8Encoding(true) writes a
                // byte-order mark.
                using (StreamWriter writer = new StreamWriter(new FileStream(filePath, FileMode.Create), new UTF8Encoding(true)))
                {
                    var writeLine = new List<string>
                    {
                        "GTIN",
                        "Referenced in unique files",
                        "Total references",
                        "Artname PIM",
                        "Artname Neu",
                        "MM1 KT PIM",
                        "MM1 KT Neu",
                        "MM1 LT PIM",
                        "MM1 LT Neu",
                        "MM2 KT PIM",
                        "MM2 KT Neu",
                        "MM2 LT PIM",
                        "MM2 LT Neu",
                        "MM3 KT PIM",
                        "MM3 KT Neu",
                        "MM3 LT PIM",
                        "MM3 LT Neu",
                        "MM4 KT PIM",
                        "MM4 KT Neu",
                        "MM4 LT PIM",
                        "MM4 LT Neu",
                        "MM5 KT PIM",
                        "MM5 KT Neu",
                        "MM5 LT PIM",
                        "MM5 LT Neu",
                        "MM6 KT PIM",
                        "MM6 KT Neu",
                        "MM6 LT PIM",
                        "MM6 LT Neu",
                        "MM7 KT PIM",
                        "MM7 KT Neu",
                        "MM7 LT PIM",
                        "MM7 LT Neu",
                        "MM9 KT PIM",
                        "MM9 KT Neu",
                        "MM9 LT PIM",
                        "MM9 LT Neu",
                        "Lieferantenfarbe PIM",
                        "Lieferantenfarbe Neu",
                    };

                    //Add header row
                    CSVUtility.WriteCSVRow(writer, writeLine);

                    ConnectionBase.SqlExecuteMap(pimDataSetSelect,
                       (PimDataSet ds) =>
                       {
                           progress.IsIndeterminate = false;
                           progress.Increment();

                           // The lookup succeeds because the query only returns GTINs that are
                           // keys of varGroups.
                           FileVariations variations = varGroups[ds.GTIN];

                           writeLine = new List<string>
                            {
                                variations.GTIN.ToString(),
                                variations.CountUniqueFilesReferences.ToString(),
                                variations.CountTotalReferences.ToString()
                            };

                           // The order of these calls must match the header pairs exactly, or
                           // values land under the wrong column.
                           AddCSVLine(writeLine, ds.ArtikelName, variations.ArtikelName);
                           AddCSVLine(writeLine, ds.MM1HauptgruppeKT, variations.MM1HauptgruppeKT);
                           AddCSVLine(writeLine, ds.MM1HauptgruppeLT, variations.MM1HauptgruppeLT);
                           AddCSVLine(writeLine, ds.MM2WarengruppeKT, variations.MM2WarengruppeKT);
                           AddCSVLine(writeLine, ds.MM2WarengruppeLT, variations.MM2WarengruppeLT);
                           AddCSVLine(writeLine, ds.MM3KT, variations.MM3KT);
                           AddCSVLine(writeLine, ds.MM3LT, variations.MM3LT);
                           AddCSVLine(writeLine, ds.MM4KT, variations.MM4KT);
                           AddCSVLine(writeLine, ds.MM4LT, variations.MM4LT);
                           AddCSVLine(writeLine, ds.MM5KT, variations.MM5KT);
                           AddCSVLine(writeLine, ds.MM5LT, variations.MM5LT);
                           AddCSVLine(writeLine, ds.MM6FarbeKT, variations.MM6FarbeKT);
                           AddCSVLine(writeLine, ds.MM6FarbeLT, variations.MM6FarbeLT);
                           AddCSVLine(writeLine, ds.MM7GroesseKT, variations.MM7GroesseKT);
                           AddCSVLine(writeLine, ds.MM7GroesseLT, variations.MM7GroesseLT);
                           AddCSVLine(writeLine, ds.MM9SaisonKT, variations.MM9SaisonKT);
                           AddCSVLine(writeLine, ds.MM9SaisonLT, variations.MM9SaisonLT);
                           AddCSVLine(writeLine, ds.Lieferantenfarbe, variations.Lieferantenfarbe);

                           CSVUtility.WriteCSVRow(writer, writeLine);

                           return true;
                       });

                    // Set back to indeterminate once all rows are written.
                    progress.IsIndeterminate = true;
                }
            }
            finally
            {
                progress?.Dispose();
            }
        }

        /// <summary>
        /// Appends two cells: the normalised PIM value and the most used file value. When they are
        /// equal ignoring case, both cells stay empty, so only differences show. Example: PIM "Rot"
        /// against most used "rot" gives two empty cells, and two nulls count as equal too.
        /// </summary>
        static void AddCSVLine(List<string> line, string oldValue, ValuesInFiles vals)
        {
            // The PIM value goes through the same normaliser as the file values, so formatting
            // differences do not appear as changes.
            oldValue = vals.NormaliseValue(oldValue);
            var newValue = (string)vals.MostUsed;

            if (string.Equals(oldValue, newValue, StringComparison.OrdinalIgnoreCase))
            { //Dont added unchanged values
                oldValue = null;
                newValue = null;
            }

            line.Add(oldValue);
            line.Add(newValue);
        }

        /// <summary>
        /// Output mode chosen in Execute. Any value outside these two reaches the default branch
        /// there.
        /// </summary>
        enum WriteToFileOrShowDialog
        {
            File,
            Dialog
        }
    }
}
