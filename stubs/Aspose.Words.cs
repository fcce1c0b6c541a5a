// Stand-in for the members of Aspose.Words (a paid library that can't be had here) that the
// project calls. Its licence always refuses.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence is not accepted.");
        }
    }
}
