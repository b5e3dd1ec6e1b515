// Stand-in for the LitDev extension's LDFile, which no registry serves: only the member that
// src/_SmallBasicProgram.cs calls, written from that caller.
namespace LitDev
{
    public static class LDFile
    {
        /// <summary>
        /// Moves a file; "SUCCESS", or "FAILED" with File.LastError set.
        /// </summary>
        public static Microsoft.SmallBasic.Library.Primitive RenameFile(Microsoft.SmallBasic.Library.Primitive fromPath, Microsoft.SmallBasic.Library.Primitive toPath)
        {
            return Microsoft.SmallBasic.Library.File.Attempt(() => System.IO.File.Move(Microsoft.SmallBasic.Library.File.ToLocalPath(fromPath), Microsoft.SmallBasic.Library.File.ToLocalPath(toPath)));
        }
    }
}
