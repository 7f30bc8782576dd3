/*
 * Checks the Log class and the OLM install-data and key types from outside. Each Log is built with
 * a source name and a RecordingLoggerWrapper, so a test can read back the exact text, entry type,
 * source and event id that Log handed to its writer. One test also hooks a listener into the
 * process-wide Trace.Listeners. The OLM tests round-trip install data through NewInstallData and
 * the Data property, flip single bits, and feed a badly shaped key to each key entry point.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using IXVEVO.SecureProducts.Common;
    using Xunit;

    /// <summary>
    /// Records what Log writes through its ILoggerWrapper seam.
    /// </summary>
    public class RecordingLoggerWrapper : ILoggerWrapper
    {
        /// <summary>
        /// Each Write call appends one tuple of message, entry type, source and event id, so list
        /// order matches call order and tests can index it or use Assert.Single.
        /// </summary>
        public List<Tuple<string, EventLogEntryType, string, int>> Entries { get; } = new List<Tuple<string, EventLogEntryType, string, int>>();

        public void Write(string messageToLog, EventLogEntryType messageType, string sourceName, int eventId)
        {
            this.Entries.Add(Tuple.Create(messageToLog, messageType, sourceName, eventId));
        }
    }

    public class LogTests
    {
        [Fact]
        public void MessageWithEventIdIsWrittenUnderThatId()
        {
            var wrapper = new RecordingLoggerWrapper();
            var log = new Log("TestSource", wrapper);

            // The formatted text is "1234|disk C full": Log takes the number before the bar as the
            // event id, then writes and returns only the text after it.
            string reported = log.ReportWarning("{0}|disk {1} full", 1234, "C");

            Assert.Equal("disk C full", reported);
            var entry = Assert.Single(wrapper.Entries);
            Assert.Equal(Tuple.Create("disk C full", EventLogEntryType.Warning, "TestSource", 1234), entry);
        }

        [Fact]
        public void MessageWithoutEventIdIsWrittenWholeWithIdZero()
        {
            var wrapper = new RecordingLoggerWrapper();
            // A prefix that is not a number, or no bar at all, leaves the message whole and falls
            // back to event id 0.
            new Log("TestSource", wrapper).ReportInfo("abc|text");
            new Log("TestSource", wrapper).ReportInfo("plain text");

            Assert.Equal(Tuple.Create("abc|text", EventLogEntryType.Information, "TestSource", 0), wrapper.Entries[0]);
            Assert.Equal(Tuple.Create("plain text", EventLogEntryType.Information, "TestSource", 0), wrapper.Entries[1]);
        }

        [Fact]
        public void ReportedMessageWithBracesIsTracedAsWritten()
        {
            var writer = new System.IO.StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                // The argument itself holds braces, so the exact-text check below fails if the
                // formatted text goes through another format call before it is traced.
                new Log("TestSource", new RecordingLoggerWrapper()).ReportInfo("Saved {0}", "{\"drive\": \"E\"}");
                listener.Flush();
            }
            finally
            {
                // Trace.Listeners is shared by the whole process, so the listener is removed even
                // when the call throws.
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("[TestSource] Saved {\"drive\": \"E\"}", writer.ToString());
        }

        /// <summary>
        /// Both cases are expected to fail inside Log: an id with nothing after the bar, and a
        /// format naming {1} with only one argument. No exception reaches the test; instead a
        /// single Error entry with id 0 quotes the original format.
        /// </summary>
        [Theory]
        [InlineData("1234|", new object[0])]
        [InlineData("{0} and {1}", new object[] { "one" })]
        public void MessagesThatCannotBeReportedEndInTheErrorEntry(string format, object[] args)
        {
            var wrapper = new RecordingLoggerWrapper();

            new Log("TestSource", wrapper).ReportInfo(format, args);

            var entry = Assert.Single(wrapper.Entries);
            Assert.Equal(EventLogEntryType.Error, entry.Item2);
            Assert.Equal(0, entry.Item4);
            Assert.Contains(format, entry.Item1);
        }

        [Fact]
        public void ReportErrorWithExceptionLogsTheChainAndThrowsWhenAsked()
        {
            var wrapper = new RecordingLoggerWrapper();
            var log = new Log("TestSource", wrapper);
            var failure = new InvalidOperationException("outer", new ArgumentException("inner {id}"));

            // With the flag set, an entry is logged and a SecureProductException wrapping the
            // original is thrown. The second call, with the flag clear, only logs, which gives the
            // two entries counted below.
            var thrown = Assert.Throws<IXVEVO.SecureProducts.Interfaces.SecureProductException>(
                () => log.ReportErrorWithException("Copy failed", failure, true));
            log.ReportErrorWithException("Copy failed", failure, false);

            Assert.Same(failure, thrown.InnerException);
            Assert.Equal(2, wrapper.Entries.Count);
            Assert.StartsWith("Copy failed", wrapper.Entries[0].Item1);
            Assert.Contains("outer", wrapper.Entries[0].Item1);
            // The inner message holds braces and must still appear verbatim in the logged chain.
            Assert.Contains("inner {id}", wrapper.Entries[0].Item1);
        }
    }

    public class OLMTests
    {
        [Fact]
        public void InstallDataReadsBackItsDate()
        {
            // Milliseconds and the UTC kind are included, so the equality check catches any
            // precision or kind lost in the round trip.
            var date = new DateTime(2024, 3, 17, 10, 45, 12, 250, DateTimeKind.Utc);
            var info = new OLMInstallInfo();

            info.Data = OLMInstallInfo.NewInstallData(date);

            Assert.True(info.IsValid);
            Assert.Equal(date, info.InstallDate);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(17)]
        public void DamagedInstallDataIsNotValid(int damagedByte)
        {
            byte[] data = OLMInstallInfo.NewInstallData(new DateTime(2024, 3, 17, 0, 0, 0, DateTimeKind.Utc));
            // Flipping one bit in either chosen byte must make the whole block invalid. An invalid
            // block then reports InstallDate as tick zero in UTC.
            data[damagedByte] ^= 0x40;
            var info = new OLMInstallInfo();

            info.Data = data;

            Assert.False(info.IsValid);
            Assert.Equal(new DateTime(0, DateTimeKind.Utc), info.InstallDate);
        }

        [Fact]
        public void MalformedKeysAreRefused()
        {
            // ThrowsAny also accepts subclasses of ArgumentException, so these checks fix only
            // that the key is refused, not which argument exception is thrown.
            Assert.ThrowsAny<ArgumentException>(() => new OLMKey.LicenceKey().Key = "00000-0000000000-00001");
            Assert.ThrowsAny<ArgumentException>(() => new OLMKey.ActivationKey().Key = "00000-0000000000-00001");
            Assert.ThrowsAny<ArgumentException>(() => OLMKey.OLMGenerateRegistrationKey("00000-0000000000-00001", 42));
        }
    }
}
