/*
 * Tests field-mapping helpers and note-text cleanup from the domain model. FieldMapUtilTests turns
 * field infos into mapping-grid rows and back, checking how unmapped fields and per-user access
 * are handled, and sizes drop-down lists against the configured maximum. One drop-down test
 * changes the static MaxConfigDataSize and restores it in a finally block so later tests see the
 * original limit. PELTERIAEntityTests builds a note-history entity from a raw property table and
 * checks that RTF and HTML turn into plain text and that long text is cut with a note.
 */
using System;
using System.Collections;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Resources;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class FieldMapUtilTests
    {
        /// <summary>
        /// Builds a field info that offers the two database columns in its option list, with record
        /// number 3 and read-only access, so that each row made from it has the same options and
        /// access.
        /// </summary>
        static DTOFieldInfo Dto(string hh, string db)
        {
            var dto = new DTOFieldInfo(new ArrayList { "FIRSTNAME", "LASTNAME" }) { HHName = hh, DBName = db, DisplayName = db, UserDefinedName = hh, RecNo = 3 };
            dto.FieldAccess = FieldSecurityAccess.Read_Only;
            return dto;
        }

        [Fact]
        public void BuildsTheGridRowsFromTheFieldInfos()
        {
            // The second field has an empty database name, so its row is the unmapped case.
            var rows = FieldMapUtil.CreateNewFieldMappingDataSource(new[] { Dto("firstName", "FIRSTNAME"), Dto("user1", "") });
            Assert.Equal("FIRSTNAME", rows[0].DisplayName);
            // An unmapped row shows the resource "do not map" text in place of a database name.
            Assert.Equal(ResourceUtils.getDoNotMapString(), rows[1].DisplayName);
            Assert.Equal(FieldSecurityAccess.Read_Only, rows[1].FieldAccess);
            // The two columns given to the DTOFieldInfo constructor become the row's options.
            Assert.Equal(2, rows[0].getMappedOptions().Count);
            Assert.True(rows[0].IsMapped);
            Assert.False(rows[1].IsMapped);
            // A null input gives null, not an empty list.
            Assert.Null(FieldMapUtil.CreateNewFieldMappingDataSource(null));
        }

        [Fact]
        public void TurnsGridRowsBackIntoFieldInfos()
        {
            // The existing list already holds a field info for LASTNAME, so the conversion is
            // expected to reuse that object and not make a new one.
            var existing = new[] { new PELTERIAFieldInfo("LASTNAME", "lastName", "Last", false, FieldSecurityAccess.ReadWrite, true, false) };
            // Marks the field as not allowed for user "u1", the user that the conversion below is
            // asked for.
            var denied = new PELTERIAFieldStruct();
            denied.FieldAccess.Add("u1", FieldSecurityAccess.NotAllowed);
            var last = Dto("lastName", "LASTNAME");
            // Only the LASTNAME row carries the denial; the FIRSTNAME row keeps the helper's
            // read-only access.
            last.SetFieldStruct(denied);
            // The order of the result follows the order of the rows passed in: LASTNAME first,
            // then FIRSTNAME.
            var list = FieldMapUtil.CreateFieldInfoList(new[] { last, Dto("firstName", "FIRSTNAME") }, existing, "u1");
            // Same instance: the existing info is updated in place and keeps its other settings.
            Assert.Same(existing[0], list[0]);
            Assert.Equal("", list[0].dbName);                  // not allowed for this user: unmapped
            Assert.Equal("FIRSTNAME", list[1].dbName);        // new field
            Assert.Equal(FieldSecurityAccess.Read_Only, list[1].fieldAccess);
            // Only infos with a non-empty database name count, so the cleared LASTNAME entry is
            // skipped and the count is 1.
            Assert.Equal(1, FieldMapUtil.CountMappedFields(list));
            // Null input gives -1, which tells it apart from a list with no mapped fields.
            Assert.Equal(-1, FieldMapUtil.CountMappedFields(null));
        }

        [Fact]
        public void MeasuresDropDownsAgainstTheConfigLimit()
        {
            // The fourth argument marks the field as a drop-down field, so the dropdown set below
            // is included in the size check.
            var fi = new PELTERIAFieldInfo("ID_STATUS", "idStatus", "Status", true, FieldSecurityAccess.ReadWrite, true, false);
            // Two items, each with the flag "N"; itemCount agrees with the array length.
            var dd = new DropDown { name = "Status", itemCount = 2, listItems = new[] { new DropDownItem("Lead", "N"), new DropDownItem("Customer", "N") } };
            fi.setDropdown(dd);
            int size = 0, items = 0;
            // size and items are passed by ref and added to, so they start at zero; true means the
            // total stays within the limit.
            Assert.True(FieldMapUtil.CheckDropDownListsSize(ref size, ref items, new[] { fi }));
            Assert.Equal(2, items);
            // Expected size traced through the code: 12 + 8000 + (int)(2 items × 45 × 1.5f) = 12 +
            // 8000 + 135 = 8147.
            Assert.Equal(12 + 8000 + (int)(2 * 45 * 1.5f), size);
            Assert.Equal(1, FieldMapUtil.CountFieldsWithDropDownItems(new[] { fi }));
            // Half of the configured maximum gives 50 percent, compared to three decimal places;
            // the second argument is used only as the error message.
            Assert.Equal(50.0, FieldMapUtil.CalculateDropDownSizeInPercentage(ConfigDataValues.MaxConfigDataSize / 2, "x"), 3);
            int max = ConfigDataValues.MaxConfigDataSize;
            try
            {
                // With a zero limit the percentage cannot be worked out, so the call throws an
                // ApplicationException whose message is the text passed in.
                ConfigDataValues.MaxConfigDataSize = 0;
                // The message must match exactly, so the method passes the caller's text through
                // unchanged.
                Assert.Equal("not set", Assert.Throws<ApplicationException>(() => FieldMapUtil.CalculateDropDownSizeInPercentage(1, "not set")).Message);
            }
            finally { ConfigDataValues.MaxConfigDataSize = max; }
        }
    }

    public class PELTERIAEntityTests
    {
        /// <summary>
        /// Builds a note-history entity from a table holding one text property (details by default)
        /// and the type "Note", and returns that property after the constructor has processed it.
        /// </summary>
        static string Text(string raw, string field = "details")
        {
            // The cast to string shows the constructor stores the cleaned text back under the same
            // key.
            return (string)new PELTERIANoteHistory(new Hashtable { { field, raw }, { "type", "Note" } }).Properties[field];
        }

        [Fact]
        public void TurnsRtfAndHtmlIntoPlainText()
        {
            // Font table, control words such as \b and \b0, and the outer braces are removed; Trim
            // drops trailing whitespace, such as the line break from \par.
            Assert.Equal("Call Jane back", Text(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Call \b Jane\b0  back\par}").Trim());
            // Each paragraph ends with a platform line break, and the &amp; entity is decoded.
            Assert.Equal("Hello" + Environment.NewLine + "world & co", Text("<p>Hello</p><p>world &amp; co</p>").Trim());
            // Plain text in the regarding property comes back as it went in.
            Assert.Equal("plain", Text("plain", "regarding"));
        }

        [Fact]
        public void TruncatesLongTextWithANote()
        {
            string truncated = ResourceMgr.getResourceString("msg.note.truncated");
            // Exactly 5000 characters is at the limit and is kept whole, with no note added.
            Assert.Equal(new string('a', 5000), Text(new string('a', 5000)));
            // One character over the limit: the text is cut to 5000 and the truncation resource
            // text is appended.
            Assert.Equal(new string('b', 5000) + truncated, Text(new string('b', 5001)));
            // The HTML tags are removed before the 5000-character cut; line breaks the conversion
            // adds are removed here so only the characters are compared.
            Assert.Equal(new string('c', 5000) + truncated, Text("<b>" + new string('c', 6000) + "</b>").Replace(Environment.NewLine, ""));
            string rtf = Text(@"{\rtf1\ansi " + new string('d', 6000) + "}");
            // RTF text of 6000 characters keeps 4985 of them, then the truncation text, then
            // "(RO)".
            Assert.Equal(new string('d', 4985) + truncated + "(RO)", rtf);
        }
    }
}
