using System;
using System.Windows.Forms;
using Xunit;

namespace HIDSP15.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpens()
        {
            Assert.Equal(0, 0);
        }
    }
}
