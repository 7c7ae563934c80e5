/*
 * Keeps each worksheet's hidden-bands state in its own custom XML part inside the workbook, keyed
 * by worksheet name. The part holds the name as an attribute and the state JSON, encoded, in a
 * Payload element. Storing first deletes any existing part for the name and then adds a freshly
 * built one. Fetch and delete select parts by the shared namespace, parse each with
 * TryReadHiddenBandsPayload and match names case-insensitively. Each COM object obtained here is
 * released in a finally block, including on early return.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Repositories.Utils;
using QuariDor.Utils;
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace QuariDor.Repositories.Persistence.Ribbon {
    public interface IRibbonPersistenceRepository {
        HiddenBandsWorksheetStateExcelDto GetHiddenBandsStateForWorksheet(Workbook workbook, Worksheet worksheet);
        void StoreHiddenBandsStateForWorksheet(Workbook workbook, HiddenBandsWorksheetStateExcelDto dto);
        void DeleteHiddenBandsStateForWorksheet(Workbook workbook, string worksheetName);
    }

    public class RibbonPersistenceRepository : IRibbonPersistenceRepository {
        /// <summary>
        /// Parts are both written and selected by this URI, so changing it leaves state already
        /// saved in workbooks unreachable by fetch and delete.
        /// </summary>
        private const string HiddenBandsXmlNs = "urn:quaridor:hiddenbands:v1";

        // -----------------------------------------------------------------------
        // Store: delete-then-add keyed on worksheet name in payload.
        // -----------------------------------------------------------------------
        public void StoreHiddenBandsStateForWorksheet(Workbook workbook, HiddenBandsWorksheetStateExcelDto dto) {
            // Null inputs or a blank worksheet name return without writing anything, because the
            // name is the lookup key.
            if (workbook == null || dto == null) { return; }
            if (string.IsNullOrWhiteSpace(dto.WorksheetName)) { return; }

            // Removing the old part first keeps a single part per name; without it, fetch would
            // find several parts and return whichever has the highest index.
            DeleteHiddenBandsStateForWorksheet(workbook, dto.WorksheetName);

            CustomXMLParts parts = null;
            CustomXMLPart customXmlPart = null;

            try {
                parts = workbook.CustomXMLParts;
                string xmlBlob = BuildHiddenBandsXmlBlob(dto.WorksheetName, dto.HiddenBandsStateJson);
                customXmlPart = parts.Add(xmlBlob);
            } finally {
                Com.FinalRelease(ref customXmlPart);
                Com.FinalRelease(ref parts);
            }
        }

        // -----------------------------------------------------------------------
        // Fetch: scan all parts in this namespace, return the first whose
        // WorksheetName attribute matches the target.
        // -----------------------------------------------------------------------
        public HiddenBandsWorksheetStateExcelDto GetHiddenBandsStateForWorksheet(Workbook workbook, Worksheet worksheet) {
            if (workbook == null || worksheet == null) { return null; }

            // Names are compared case-insensitively below, so a part stored for "Sheet1" also
            // matches a sheet named "SHEET1".
            string targetWorksheetName = worksheet.Name;

            CustomXMLParts parts = null;
            CustomXMLParts namespaceParts = null;

            try {
                parts = workbook.CustomXMLParts;
                namespaceParts = parts.SelectByNamespace(HiddenBandsXmlNs);

                // CustomXMLParts indices are 1-based, so the loop runs from Count down to 1, and
                // the highest-index match wins.
                for (int i = namespaceParts.Count; i >= 1; i--) {
                    CustomXMLPart partInstance = null;
                    try {
                        partInstance = namespaceParts[i];
                        // Parts in the namespace that fail to parse, or that lack the name
                        // attribute or Payload element, are skipped instead of failing the lookup.
                        if (!TryReadHiddenBandsPayload(partInstance, out string storedWorksheetName, out string stateJson)) {
                            continue;
                        }
                        if (!string.Equals(storedWorksheetName, targetWorksheetName, StringComparison.OrdinalIgnoreCase)) {
                            continue;
                        }
                        // Returning here still runs the inner finally and then the outer one, so
                        // all three COM references are released.
                        return new HiddenBandsWorksheetStateExcelDto(storedWorksheetName, stateJson);
                    } finally {
                        Com.FinalRelease(ref partInstance);
                    }
                }

                return null; // no state stored for this worksheet
            } finally {
                Com.FinalRelease(ref namespaceParts);
                Com.FinalRelease(ref parts);
            }
        }

        // -----------------------------------------------------------------------
        // Delete: remove the single part owning this worksheet name, if any.
        // -----------------------------------------------------------------------
        public void DeleteHiddenBandsStateForWorksheet(Workbook workbook, string worksheetName) {
            if (workbook == null) { return; }
            if (string.IsNullOrWhiteSpace(worksheetName)) { return; }

            CustomXMLParts parts = null;
            CustomXMLParts namespaceParts = null;

            try {
                parts = workbook.CustomXMLParts;
                namespaceParts = parts.SelectByNamespace(HiddenBandsXmlNs);

                // Uses the same backward scan as fetch, so the part deleted is the one fetch would
                // have returned.
                for (int i = namespaceParts.Count; i >= 1; i--) {
                    CustomXMLPart partInstance = null;
                    try {
                        partInstance = namespaceParts[i];
                        if (!TryReadHiddenBandsPayload(partInstance, out string storedWorksheetName, out string stateJson)) {
                            continue;
                        }
                        if (!string.Equals(storedWorksheetName, worksheetName, StringComparison.OrdinalIgnoreCase)) {
                            continue;
                        }
                        partInstance.Delete();
                        return; // one part per worksheet — stop at first match
                    } finally {
                        Com.FinalRelease(ref partInstance);
                    }
                }
            } finally {
                Com.FinalRelease(ref namespaceParts);
                Com.FinalRelease(ref parts);
            }
        }

        // -----------------------------------------------------------------------
        // Helpers
        // -----------------------------------------------------------------------
        private static string BuildHiddenBandsXmlBlob(string worksheetName, string hiddenBandsStateJson) {
            // Root and Payload are namespaced but the WorksheetName attribute is not;
            // TryReadHiddenBandsPayload looks them up with exactly this split, so both methods
            // must change together.
            XNamespace customXmlNamespace = HiddenBandsXmlNs;

            XDocument document = new XDocument(
                new XElement(customXmlNamespace + "HiddenBandsWorksheetState",
                    new XAttribute("WorksheetName", worksheetName),
                    new XElement(customXmlNamespace + "Payload", JsonOfficeUtils.EncodeJsonToBase64(hiddenBandsStateJson ?? ""))
                )
            );

            return document.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Parses a part's XML and extracts (worksheetName, stateJsonPayload).
        /// Returns false if parsing fails or the payload is malformed.
        /// </summary>
        private static bool TryReadHiddenBandsPayload(CustomXMLPart part, out string worksheetName, out string hiddenBandsStateJson) {
            // Both outs are cleared first so that an early false return leaves them null.
            worksheetName = null;
            hiddenBandsStateJson = null;

            if (part == null) { return false; }

            try {
                XDocument document = XDocument.Parse(part.XML);
                XElement root = document.Root;
                if (root == null) { return false; }

                XNamespace customXmlNamespace = HiddenBandsXmlNs;
                // SelectByNamespace filters only on the namespace, so this check rejects other
                // root elements that share the URI.
                if (root.Name != customXmlNamespace + "HiddenBandsWorksheetState") { return false; }

                XAttribute nameAttr = root.Attribute("WorksheetName");
                if (nameAttr == null) { return false; }

                XElement payloadElement = root.Element(customXmlNamespace + "Payload");
                if (payloadElement == null) { return false; }

                worksheetName = nameAttr.Value;
                // If decoding throws, the catch returns false while worksheetName keeps the value
                // set above; callers here read the outs only after a true return.
                hiddenBandsStateJson = JsonOfficeUtils.DecodeJsonFromBase64(payloadElement.Value);
                return true;
            } catch {
                return false; // malformed part -> skip, don't crash
            }
        }
    }
}
