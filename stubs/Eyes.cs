// A plain stand-in for the Applitools Eyes Images SDK: no server compares screenshots here.
// Open starts a session whose results name the app and the test, under a URL of the server;
// Close ends it with those results, which a test may set to end it as new, unresolved or failed.
using System;
using System.Drawing;
using System.Net;
using Applitools.Exceptions;

namespace Applitools
{
    public enum TestResultsStatus
    {
        Passed,
        Unresolved,
        Failed
    }

    public class TestResults
    {
        public string Name { get; set; }
        public string AppName { get; set; }
        public TestResultsStatus Status { get; set; }
        public string Url { get; set; }
        public bool IsNew { get; set; }
        public int Matches { get; set; }
        public int Mismatches { get; set; }
        public int NoneMatches { get; set; }
        public int ExactMatches { get; set; }
        public int StrictMatches { get; set; }
        public int ContentMatches { get; set; }
        public int LayoutMatches { get; set; }
        public int Missing { get; set; }
    }

    public class TestFailedException : Exception
    {
        public TestFailedException(TestResults testResults, string message = "Test failed.") : base(message)
        {
            TestResults = testResults;
        }

        public TestResults TestResults { get; }
    }

    public class NewTestException : TestFailedException
    {
        public NewTestException(TestResults testResults) : base(testResults, "New test.")
        {
        }
    }
}

namespace Applitools.Exceptions
{
    public class DiffsFoundException : TestFailedException
    {
        public DiffsFoundException(TestResults testResults) : base(testResults, "Differences found.")
        {
        }
    }
}

namespace Applitools.Images
{
    public class Eyes
    {
        public string ServerUrl { get; set; }
        public string ApiKey { get; set; }
        public WebProxy Proxy { get; set; }
        public string HostOS { get; set; }
        public string HostApp { get; set; }

        /// <summary>
        /// The results of the open session, null while none is open.
        /// </summary>
        public TestResults SessionResults { get; private set; }

        public void Open(string appName, string testName, Size viewportSize)
        {
            SessionResults = new TestResults
            {
                AppName = appName,
                Name = testName,
                Status = TestResultsStatus.Passed,
                Url = $"{ServerUrl?.TrimEnd('/')}/sessions/{Guid.NewGuid():N}"
            };
        }

        public TestResults Close()
        {
            TestResults results = SessionResults ?? throw new InvalidOperationException("No session is open.");
            SessionResults = null;
            if (results.IsNew)
                throw new NewTestException(results);
            if (results.Status == TestResultsStatus.Unresolved)
                throw new DiffsFoundException(results);
            if (results.Status == TestResultsStatus.Failed)
                throw new TestFailedException(results);
            return results;
        }

        public void AbortIfNotClosed()
        {
            SessionResults = null;
        }
    }
}
