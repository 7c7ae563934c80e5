/*
 * Stores judgement rules in a workbook as pairs: a workbook name that refers to a whole worksheet
 * column, and a custom XML part in the urn:quaridor:v1 namespace holding a GUID, a row index and
 * Base64-encoded JSON. Names are read as JBands_<rule>_<guid> after any sheet prefix is cut off,
 * and the GUID in the name is the only link to its part. The GUID is compared ignoring case.
 * StoreJudgementIntoExcel removes any pair already on the target column before adding the new one.
 * The readers walk the workbook names and join each one to its part by GUID. CleanOrphanedColumns
 * removes names that no longer resolve to a range, and parts that no surviving name points to. COM
 * objects held in locals are released in finally blocks, per loop pass where they are fetched
 * inside a loop.
 */
using QuariDor.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.InteropServices;

using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Repositories.Utils;

namespace QuariDor.Repositories.Persistence
{
	/// <summary>
	/// Keeps judgement rules as workbook names that point at a whole column, each paired by GUID
	/// with a custom XML part in the quaridor namespace that holds the Base64 JSON and a row
	/// index.
	/// </summary>
	public class PersistenceRepository : IPersistenceRepository
	{
		/// <summary>
		/// Parts are written with this namespace and found again by SelectByNamespace on it, so
		/// changing it hides parts already saved in existing workbooks.
		/// </summary>
		private const string QuariDorXmlNs = "urn:quaridor:v1";

		public PersistenceRepository()
		{
		}

		/// <summary>
		/// Steps run in a set order: clear any pair already on this sheet and column, add the name,
		/// drop any part that already has the same GUID, then add the new part. A null workbook
		/// returns without doing anything.
		/// </summary>
		public void StoreJudgementIntoExcel(
			Workbook workbook,
			JudgementRequestExcelDto dto)
		{
			Range anchorCell = null;
			Names xlNames = null;
			Name xlName = null;
			Worksheet worksheet = null;

			try
			{
				if (workbook == null)
				{
					return;
				}

				// Runs before the name is added, so a second store on the same column leaves only
				// the new name for GetAtColumn to find.
				DeleteExistingForColumn(workbook, dto.WorksheetName, dto.ColumnIndex);

				worksheet = (Worksheet)workbook.Worksheets[dto.WorksheetName];
				// Columns[n] is the entire column, so the name's RefersToRange.Column later reads
				// back as ColumnIndex, for example 3 for column C.
				anchorCell = (Range)worksheet.Columns[dto.ColumnIndex];

				xlNames = workbook.Names;

				// The false argument is Names.Add's Visible flag, so the name is hidden in Excel's
				// name list.
				xlName = xlNames.Add(
					dto.NameKey,
					anchorCell,
					false);

				// This catches a part carrying the same GUID that the column cleanup above did not
				// reach, so that a GUID maps to a single part.
				DeleteCustomXmlPartByGuid(workbook, dto.Guid);

				string xmlBlob = BuildXmlBlob(
					dto.Guid,
					dto.JudgementRequestJson,
					dto.RowIndex);

				CustomXMLParts customXmlParts = null;
				CustomXMLPart customXmlPart = null;

				try
				{
					customXmlParts = workbook.CustomXMLParts;
					customXmlPart = customXmlParts.Add(xmlBlob);
				}
				finally
				{
					// The inner finally releases the part objects even if Add throws.
					Com.FinalRelease(ref customXmlPart);
					Com.FinalRelease(ref customXmlParts);
				}
			}
			finally
			{
				Com.FinalRelease(ref xlName);
				Com.FinalRelease(ref xlNames);
				Com.FinalRelease(ref anchorCell);
				Com.FinalRelease(ref worksheet);
			}
		}

		/// <summary>
		/// Returns all named judgement columns in the workbook (name + column index + GUID),
		/// and pulls the corresponding JSON from the custom XML part by GUID.
		/// </summary>
		public IEnumerable<JudgementResolvedExcelDto> GetAll(Workbook workbook)
		{
			Names xlNames = null;

			try
			{
				if (workbook == null)
				{
					return Array.Empty<JudgementResolvedExcelDto>();
				}

				// First, read all judgement XML payloads once and index them by GUID.
				var xmlPayloadsByGuid = ReadAllXmlPayloads(workbook);

				xlNames = workbook.Names;
				List<JudgementResolvedExcelDto> results = new();

				int nameCount = xlNames.Count;

				// Excel collections are 1-based, so this runs from 1 to Count inclusive.
				for (int nameIndex = 1; nameIndex <= nameCount; nameIndex++)
				{
					Name xlName = null;
					Range refersToRange = null;
					Worksheet worksheet = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						// Names not of the JBands_<rule>_<guid> form, such as ordinary user
						// ranges, are skipped.
						if (!TryParseStickerName(
							xlName.Name,
							out string ruleName,
							out string guid))
						{
							continue;
						}

						// A name with no matching part is left out rather than returned with empty
						// JSON.
						if (!xmlPayloadsByGuid.TryGetValue(
							guid,
							out StoredJudgementPayload storedPayload)
							|| storedPayload == null)
						{
							continue;
						}

						try
						{
							// RefersToRange throws when the name no longer refers to a range, for
							// example after its column is deleted; the catch below turns that into
							// a skip.
							refersToRange = xlName.RefersToRange;

							if (refersToRange == null)
							{
								continue;
							}

							worksheet = refersToRange.Worksheet;

							// The column comes from the live range, so it follows the data when
							// columns are inserted to its left. RowIndex is the stored value from
							// the part.
							results.Add(
								new JudgementResolvedExcelDto(
									guid,
									ruleName,
									refersToRange.Column,
									storedPayload.RowIndex,
									worksheet?.Name ?? "",
									storedPayload.Json));
						}
						catch
						{
							continue;
						}
					}
					finally
					{
						Com.FinalRelease(ref worksheet);
						Com.FinalRelease(ref refersToRange);
						Com.FinalRelease(ref xlName);
					}
				}

				return results;
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		/// <summary>
		/// Returns all named judgement columns that live on a specific worksheet
		/// (name + column index + GUID), with the corresponding JSON pulled from
		/// the custom XML part by GUID.
		/// </summary>
		public IEnumerable<JudgementResolvedExcelDto> GetAllForWorksheet(
			Workbook workbook,
			Worksheet worksheet)
		{
			Names xlNames = null;

			try
			{
				if (workbook == null)
				{
					return Array.Empty<JudgementResolvedExcelDto>();
				}

				if (worksheet == null)
				{
					return Array.Empty<JudgementResolvedExcelDto>();
				}

				// The sheet name is read once and compared ignoring case, as Excel does with sheet
				// names.
				string worksheetName = worksheet.Name;

				var xmlPayloadsByGuid = ReadAllXmlPayloads(workbook);

				xlNames = workbook.Names;
				List<JudgementResolvedExcelDto> results = new();

				int nameCount = xlNames.Count;

				for (int nameIndex = 1; nameIndex <= nameCount; nameIndex++)
				{
					Name xlName = null;
					Range refersToRange = null;
					Worksheet refersTo = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						if (!TryParseStickerName(
							xlName.Name,
							out string ruleName,
							out string guid))
						{
							continue;
						}

						if (!xmlPayloadsByGuid.TryGetValue(
							guid,
							out StoredJudgementPayload storedPayload)
							|| storedPayload == null)
						{
							continue;
						}

						try
						{
							refersToRange = xlName.RefersToRange;

							if (refersToRange == null)
							{
								continue;
							}

							refersTo = refersToRange.Worksheet;

							if (refersTo == null)
							{
								continue;
							}

							if (!string.Equals(
								refersTo.Name,
								worksheetName,
								StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}

							results.Add(
								new JudgementResolvedExcelDto(
									guid,
									ruleName,
									refersToRange.Column,
									storedPayload.RowIndex,
									refersTo.Name,
									storedPayload.Json));
						}
						catch
						{
							continue;
						}
					}
					finally
					{
						Com.FinalRelease(ref refersTo);
						Com.FinalRelease(ref refersToRange);
						Com.FinalRelease(ref xlName);
					}
				}

				return results;
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		/// <summary>
		/// Returns the first sticker name on the given sheet whose range starts at columnIndex, or
		/// null. Only that name's part is read, instead of indexing every part. A columnIndex below
		/// 1 throws before the null checks run.
		/// </summary>
		public JudgementResolvedExcelDto GetAtColumn(
			Workbook workbook,
			Worksheet worksheet,
			int columnIndex)
		{
			if (columnIndex < 1)
			{
				throw new ArgumentOutOfRangeException(
					nameof(columnIndex),
					"Excel columns are 1-based.");
			}

			Names xlNames = null;

			try
			{
				if (workbook == null)
				{
					return null;
				}

				if (worksheet == null)
				{
					return null;
				}

				string worksheetName = worksheet.Name;

				xlNames = workbook.Names;

				int nameCount = xlNames.Count;

				for (int nameIndex = 1; nameIndex <= nameCount; nameIndex++)
				{
					Name xlName = null;
					Range refersToRange = null;
					Worksheet refersTo = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						if (!TryParseStickerName(
							xlName.Name,
							out string ruleName,
							out string guid))
						{
							continue;
						}

						refersToRange = xlName.RefersToRange;

						if (refersToRange == null)
						{
							continue;
						}

						if (refersToRange.Column != columnIndex)
						{
							continue;
						}

						refersTo = refersToRange.Worksheet;

						if (refersTo == null)
						{
							continue;
						}

						if (!string.Equals(
							refersTo.Name,
							worksheetName,
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						// The part is looked up only after a name matches, so there is at most one
						// part search.
						StoredJudgementPayload storedPayload =
							GetPayloadFromCustomXmlPartByGuid(workbook, guid);

						// A matching name without a part ends the search with null; any later name
						// on the same column is not tried.
						if (storedPayload == null)
						{
							return null;
						}

						return new JudgementResolvedExcelDto(
							guid,
							ruleName,
							refersToRange.Column,
							storedPayload.RowIndex,
							refersTo.Name,
							storedPayload.Json);
					}
					catch
					{
						// A COM error on one name skips that name and does not end the search.
						continue;
					}
					finally
					{
						Com.FinalRelease(ref refersTo);
						Com.FinalRelease(ref refersToRange);
						Com.FinalRelease(ref xlName);
					}
				}

				return null;
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		/// <summary>
		/// Example: "Sheet1!JBands_Margin_ab12" normalizes to "JBands_Margin_ab12", and
		/// Substring(7) leaves "Margin_ab12", giving rule "Margin" and GUID "ab12". The rule is
		/// always the first segment and the GUID the second, so a rule name containing '_' shifts
		/// the GUID.
		/// </summary>
		private static bool TryParseStickerName(
			string rawName,
			out string ruleName,
			out string guid)
		{
			ruleName = null;
			guid = null;

			string normalizedName = NormalizeExcelName(rawName);

			if (string.IsNullOrWhiteSpace(normalizedName))
			{
				return false;
			}

			if (!normalizedName.StartsWith(
				"JBands_",
				StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			// 7 is the length of "JBands_".
			string[] segments = normalizedName
				.Substring(7)
				.Split('_');

			if (segments.Length < 2)
			{
				return false;
			}

			ruleName = segments[0];
			guid = segments[1];

			// "JBands_Rule" has one segment and "JBands_Rule_" an empty GUID; both give false.
			return !string.IsNullOrWhiteSpace(guid);
		}

		/// <summary>
		/// Reads all quaridor CustomXMLParts once and builds a dictionary keyed by GUID.
		/// </summary>
		private static Dictionary<string, StoredJudgementPayload> ReadAllXmlPayloads(
			Workbook workbook)
		{
			// Keys ignore case, matching the GUID comparisons in the lookups and deletes.
			var result =
				new Dictionary<string, StoredJudgementPayload>(
					StringComparer.OrdinalIgnoreCase);

			CustomXMLParts customXmlParts = null;
			CustomXMLParts selectedParts = null;

			try
			{
				customXmlParts = workbook.CustomXMLParts;
				selectedParts = customXmlParts.SelectByNamespace(QuariDorXmlNs);

				for (int partIndex = 1; partIndex <= selectedParts.Count; partIndex++)
				{
					CustomXMLPart part = null;

					try
					{
						part = selectedParts[partIndex];

						// Parts that are not shaped like BuildXmlBlob output are skipped.
						if (!TryReadGuidPayloadAndRow(
							part,
							out string guid,
							out string payloadBase64,
							out int rowIndex))
						{
							continue;
						}

						if (string.IsNullOrWhiteSpace(guid))
						{
							continue;
						}

						// The indexer overwrites, so with duplicate GUIDs the last part wins.
						// GetPayloadFromCustomXmlPartByGuid searches from the end and returns that
						// same part.
						result[guid] = new StoredJudgementPayload
						{
							Json = JsonOfficeUtils.DecodeJsonFromBase64(payloadBase64),
							RowIndex = rowIndex
						};
					}
					finally
					{
						Com.FinalRelease(ref part);
					}
				}

				return result;
			}
			finally
			{
				Com.FinalRelease(ref selectedParts);
				Com.FinalRelease(ref customXmlParts);
			}
		}

		public void Delete(Workbook workbook, string guid)
		{
			// An empty GUID throws before the null workbook check, so it throws even when the
			// workbook is null.
			if (string.IsNullOrWhiteSpace(guid))
			{
				throw new ArgumentException("GUID is required.", nameof(guid));
			}

			Names xlNames = null;

			try
			{
				if (workbook == null)
				{
					return;
				}

				xlNames = workbook.Names;

				// The loop runs backwards because deleting a name shrinks the collection and
				// shifts every later index down.
				for (int nameIndex = xlNames.Count; nameIndex >= 1; nameIndex--)
				{
					Name xlName = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						string normalizedName = NormalizeExcelName(xlName.Name);

						if (!normalizedName.StartsWith(
							"JBands_",
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						// The match is a suffix of the whole normalized name, not the parsed GUID
						// segment, so every JBands_ name ending in this text is removed, whatever
						// its rule.
						if (!normalizedName.EndsWith(
							guid,
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						xlName.Delete();
					}
					catch
					{
						// ignore and continue
					}
					finally
					{
						Com.FinalRelease(ref xlName);
					}
				}

				// Names go first, then one part with this GUID.
				DeleteCustomXmlPartByGuid(workbook, guid);
			}
			catch (Exception ex)
			{
				// Errors outside the per-name catch, such as reading Names or deleting the part,
				// are wrapped in this exception.
				throw new Exception(message: "Could not delete column metadata from Excel.", ex);
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		/// <summary>
		/// Resolves the column to a GUID through GetAtColumn, then deletes by GUID. When that
		/// column's name has no part, GetAtColumn returns null, so nothing is removed.
		/// </summary>
		public void DeleteAtColumn(
			Workbook workbook,
			Worksheet worksheet,
			int columnIndex)
		{
			if (columnIndex < 1)
			{
				throw new ArgumentOutOfRangeException(
					nameof(columnIndex),
					"Excel columns are 1-based.");
			}

			if (workbook == null || worksheet == null)
			{
				return;
			}

			JudgementResolvedExcelDto target = GetAtColumn(workbook, worksheet, columnIndex);

			if (target == null)
			{
				return;
			}

			Delete(workbook, target.Guid);
		}

		/// <summary>
		/// A name survives only if it has a GUID segment and its range still resolves. Names whose
		/// part is missing are kept.
		/// </summary>
		public void CleanOrphanedColumns(Workbook workbook)
		{
			Names xlNames = null;

			try
			{
				if (workbook == null)
				{
					return;
				}

				xlNames = workbook.Names;

				HashSet<string> guidsWithNames =
					new(StringComparer.OrdinalIgnoreCase);

				for (int nameIndex = xlNames.Count; nameIndex >= 1; nameIndex--)
				{
					Name xlName = null;
					Range refersToRange = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						// The result may be null for a blank name; StartsWith then throws outside
						// any catch in this loop.
						string rawName = NormalizeExcelName(xlName.Name);

						// As in TryParseStickerName, the prefix is matched in any case and a
						// sheet-scoped name is read without its sheet, so every name GetAll
						// accepts keeps its part.
						if (!rawName.StartsWith("JBands_", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						string[] parts = rawName
							.Substring(7)
							.Split('_');

						string guid =
							parts.Length > 1 ? parts[1] : "";

						// A JBands_ name with no GUID segment can never join to a part, so it is
						// deleted.
						if (string.IsNullOrWhiteSpace(guid))
						{
							try
							{
								xlName.Delete();
							}
							catch
							{
							}

							continue;
						}

						try
						{
							refersToRange = xlName.RefersToRange;
							// Reading Column forces the reference to resolve. A name pointing at a
							// deleted column, or a null range, throws here and lands in the catch.
							_ = refersToRange.Column;

							guidsWithNames.Add(guid);
						}
						catch
						{
							try
							{
								xlName.Delete();
							}
							catch
							{
							}

							// The broken name is deleted along with its part.
							DeleteCustomXmlPartByGuid(workbook, guid);
						}
					}
					finally
					{
						Com.FinalRelease(ref refersToRange);
						Com.FinalRelease(ref xlName);
					}
				}

				// Runs after every name has been checked, so the set holds every GUID that still
				// has a working name.
				DeleteOrphanCustomXmlParts(
					workbook,
					guidsWithNames);
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		private static void DeleteOrphanCustomXmlParts(
			Workbook workbook,
			HashSet<string> guidsWithNames)
		{
			CustomXMLParts customXmlParts = null;
			CustomXMLParts selectedParts = null;

			try
			{
				customXmlParts = workbook.CustomXMLParts;
				selectedParts = customXmlParts.SelectByNamespace(QuariDorXmlNs);

				// The loop runs backwards so that deleting parts does not shift the indexes still
				// to be visited.
				for (int partIndex = selectedParts.Count; partIndex >= 1; partIndex--)
				{
					CustomXMLPart part = null;

					try
					{
						part = selectedParts[partIndex];

						// Parts that fail to parse are kept, not treated as orphans.
						if (!TryReadGuidPayloadAndRow(
							part,
							out string guid,
							out _,
							out _))
						{
							continue;
						}

						if (!guidsWithNames.Contains(guid))
						{
							part.Delete();
						}
					}
					finally
					{
						Com.FinalRelease(ref part);
					}
				}
			}
			finally
			{
				Com.FinalRelease(ref selectedParts);

				Com.FinalRelease(ref customXmlParts);
			}
		}

		/// <summary>
		/// There is no null check here, so callers must pass a workbook.
		/// </summary>
		private void DeleteExistingForColumn(
			Workbook workbook,
			string worksheetName,
			int columnIndex)
		{
			Names xlNames = null;

			try
			{
				xlNames = workbook.Names;

				for (int nameIndex = xlNames.Count; nameIndex >= 1; nameIndex--)
				{
					Name xlName = null;
					Range refersToRange = null;
					Worksheet refersTo = null;

					try
					{
						xlName = xlNames.Item(nameIndex);

						if (!TryParseStickerName(
							xlName.Name,
							out _,
							out string guid))
						{
							continue;
						}

						refersToRange = xlName.RefersToRange;

						if (refersToRange == null)
						{
							continue;
						}

						refersTo = refersToRange.Worksheet;

						// The sheet is matched by name, ignoring case, before the column is
						// compared.
						if (!string.Equals(
							refersTo?.Name,
							worksheetName,
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						if (refersToRange.Column != columnIndex)
						{
							continue;
						}

						// The name is deleted before its part. Errors are swallowed per name, so a
						// failing part delete still leaves the name removed.
						xlName.Delete();
						DeleteCustomXmlPartByGuid(workbook, guid);
					}
					catch
					{
						// ignore and continue
					}
					finally
					{
						Com.FinalRelease(ref refersTo);
						Com.FinalRelease(ref refersToRange);
						Com.FinalRelease(ref xlName);
					}
				}
			}
			finally
			{
				Com.FinalRelease(ref xlNames);
			}
		}

		/// <summary>
		/// Strips a sheet prefix and quotes: "'My Sheet'!JBands_R_g" becomes "JBands_R_g". A name
		/// ending in '!' keeps its text, and a null or blank name is returned unchanged.
		/// </summary>
		private static string NormalizeExcelName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return name;
			}

			int separatorIndex = name.LastIndexOf('!');

			if (separatorIndex >= 0 && separatorIndex < name.Length - 1)
			{
				name = name.Substring(separatorIndex + 1);
			}

			return name.Trim('\'');
		}

		/// <summary>
		/// Produces one line such as &lt;QuariDor xmlns="urn:quaridor:v1" Guid="g"
		/// RowIndex="4"&gt;&lt;Payload&gt;…&lt;/Payload&gt;&lt;/QuariDor&gt;. The elements are
		/// namespaced but the attributes are not, which is the shape TryReadGuidPayloadAndRow
		/// checks.
		/// </summary>
		private static string BuildXmlBlob(
			string guid,
			string json,
			int rowIndex)
		{
			XNamespace ns = QuariDorXmlNs;

			var xdoc = new XDocument(
				new XElement(ns + "QuariDor",
					new XAttribute("Guid", guid),
					new XAttribute("RowIndex", rowIndex),
					new XElement(ns + "Payload",
						JsonOfficeUtils.EncodeJsonToBase64(json))));

			// DisableFormatting keeps the output on one line with no indentation, so no whitespace
			// is added around the payload text.
			return xdoc.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Requires a root element QuariDor in the namespace, a Guid attribute and a Payload
		/// element. A missing or non-numeric RowIndex gives 0, and the method still returns true.
		/// </summary>
		private static bool TryReadGuidPayloadAndRow(
			CustomXMLPart part,
			out string guid,
			out string payloadBase64,
			out int rowIndex)
		{
			guid = null;
			payloadBase64 = null;
			rowIndex = 0;

			if (part == null)
			{
				return false;
			}

			try
			{
				XDocument xdoc = XDocument.Parse(part.XML);
				XElement root = xdoc.Root;

				if (root == null)
				{
					return false;
				}

				XNamespace ns = QuariDorXmlNs;

				if (root.Name != ns + "QuariDor")
				{
					return false;
				}

				XAttribute guidAttribute = root.Attribute("Guid");
				XAttribute rowAttribute = root.Attribute("RowIndex");

				if (guidAttribute == null)
				{
					return false;
				}

				XElement payloadElement = root.Element(ns + "Payload");

				if (payloadElement == null)
				{
					return false;
				}

				guid = guidAttribute.Value;
				payloadBase64 = payloadElement.Value;

				if (rowAttribute != null
					&& int.TryParse(rowAttribute.Value, out int parsedRow))
				{
					rowIndex = parsedRow;
				}

				return true;
			}
			catch
			{
				// Malformed XML or a failing COM read returns false instead of throwing.
				return false;
			}
		}

		/// <summary>
		/// A null workbook throws here, unlike the public methods. It searches from the end and
		/// deletes only the first match, so any other parts with the same GUID stay.
		/// </summary>
		private static void DeleteCustomXmlPartByGuid(
			Workbook workbook,
			string guid)
		{
			if (workbook == null)
			{
				throw new ArgumentNullException(nameof(workbook));
			}

			if (string.IsNullOrWhiteSpace(guid))
			{
				return;
			}

			CustomXMLParts customXmlParts = null;
			CustomXMLParts selectedParts = null;

			try
			{
				customXmlParts = workbook.CustomXMLParts;
				selectedParts = customXmlParts.SelectByNamespace(QuariDorXmlNs);

				for (int partIndex = selectedParts.Count; partIndex >= 1; partIndex--)
				{
					CustomXMLPart part = null;

					try
					{
						part = selectedParts[partIndex];

						if (!TryReadGuidPayloadAndRow(
							part,
							out string partGuid,
							out _,
							out _))
						{
							continue;
						}

						if (!string.Equals(
							partGuid,
							guid,
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						part.Delete();
						return;
					}
					finally
					{
						Com.FinalRelease(ref part);
					}
				}
			}
			finally
			{
				Com.FinalRelease(ref selectedParts);

				Com.FinalRelease(ref customXmlParts);
			}
		}

		/// <summary>
		/// Returns the last part in collection order that has this GUID, or null if none parses or
		/// matches.
		/// </summary>
		private static StoredJudgementPayload GetPayloadFromCustomXmlPartByGuid(
			Workbook workbook,
			string guid)
		{
			if (workbook == null)
			{
				throw new ArgumentNullException(nameof(workbook));
			}

			if (string.IsNullOrWhiteSpace(guid))
			{
				return null;
			}

			CustomXMLParts customXmlParts = null;
			CustomXMLParts selectedParts = null;

			try
			{
				customXmlParts = workbook.CustomXMLParts;
				selectedParts = customXmlParts.SelectByNamespace(QuariDorXmlNs);

				for (int partIndex = selectedParts.Count; partIndex >= 1; partIndex--)
				{
					CustomXMLPart part = null;

					try
					{
						part = selectedParts[partIndex];

						if (!TryReadGuidPayloadAndRow(
							part,
							out string partGuid,
							out string payloadBase64,
							out int rowIndex))
						{
							continue;
						}

						if (!string.Equals(
							partGuid,
							guid,
							StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						return new StoredJudgementPayload
						{
							Json = JsonOfficeUtils.DecodeJsonFromBase64(payloadBase64),
							RowIndex = rowIndex
						};
					}
					finally
					{
						Com.FinalRelease(ref part);
					}
				}

				return null;
			}
			finally
			{
				Com.FinalRelease(ref selectedParts);

				Com.FinalRelease(ref customXmlParts);
			}
		}
	}
}
