/// <summary>
/// Runs the built program as a user does: a copy of it in a folder of its own, in a process of
/// its own, with arguments and typed input, then reads what it printed and what it did to files.
/// </summary>
public sealed class ProgramTests : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own fresh temporary folder,
    /// named with the "photodir" prefix.
    /// </summary>
    private readonly string root = System.IO.Directory.CreateTempSubdirectory("photodir").FullName;

    /// <summary>
    /// This is the folder the program copy runs from, with no settings at the start, so a run
    /// without a path argument sorts this folder itself.
    /// </summary>
    private readonly string app;

    public ProgramTests()
    {
        app = Folder("app", null);
    }

    public void Dispose()
    {
        // Deletes recursively, which also removes the copied program files and everything a run
        // moved or created.
        System.IO.Directory.Delete(root, true);
    }

    /// <summary>
    /// Makes folder name under the test's root, with settings.txt when lines are given, and
    /// empty files of the given names (a name may hold a subfolder).
    /// </summary>
    private string Folder(string name, string[] settings, params string[] files)
    {
        string folder = System.IO.Path.Combine(root, name);
        System.IO.Directory.CreateDirectory(folder);
        if (settings != null)
        {
            System.IO.File.WriteAllLines(System.IO.Path.Combine(folder, "settings.txt"), settings);
        }
        foreach (string file in files)
        {
            string path = System.IO.Path.Combine(folder, file);
            // For a nested name such as "20210508/old.jpg" this creates the subfolder first, so
            // the write below does not fail; for a plain name it is the folder itself, which
            // already exists.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, "");
        }
        return folder;
    }

    /// <summary>
    /// Copies the program into folder, so that folder is the program's own, and runs it there.
    /// </summary>
    private static string Run(string folder, string input, params string[] arguments)
    {
        // Program.Directory in the stub is AppContext.BaseDirectory, so copying these two files
        // makes folder the program's own; overwrite is on because one test runs the same folder
        // several times.
        foreach (string name in new[] { "PhotoDir.dll", "PhotoDir.runtimeconfig.json" })
        {
            System.IO.File.Copy(System.IO.Path.Combine(System.AppContext.BaseDirectory, name), System.IO.Path.Combine(folder, name), true);
        }
        System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = System.Text.Encoding.UTF8,
        };
        start.ArgumentList.Add(System.IO.Path.Combine(folder, "PhotoDir.dll"));
        foreach (string argument in arguments)
        {
            start.ArgumentList.Add(argument);
        }
        using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
        {
            // All input is written, then stdin is closed, so a prompt beyond the given answers
            // reads end of input instead of waiting forever.
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            // Output is read asynchronously before waiting for exit, so a full pipe cannot block
            // the child while the test waits on it.
            System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(60000))
            {
                // After 60 seconds the whole process tree is killed, and Result then holds
                // whatever was printed up to that point.
                process.Kill(true);
            }
            return output.Result;
        }
    }

    [Xunit.Fact]
    public void SortsFolderGivenAsArgument()
    {
        string photos = Folder("photos", new[] { "extensions:", "jpg", "mp4", "dateformats:", "yyyymmdd", "IMG_yyyymmdd", "." },
            "20210508/old.jpg", "IMG_20210508_1.jpg", "20210509_120000.mp4", "IMG_20210510_1.JPG",
            "IMG_20210510_1.png", "IMG_19990508.jpg", "IMG_20211308.jpg");

        // The "Y" line answers the program's confirmation; the "n" in
        // AnswerNoShowsHelpAndMovesNothing shows the other branch.
        string output = Run(app, "Y\n", photos);

        // Three files move: the 08, 09 and 10 May files, the last one despite its upper-case JPG.
        // The .png has an unlisted extension, the other two read 1999 and month 13 under
        // IMG_yyyymmdd, and old.jpg sits in a subfolder.
        Xunit.Assert.Contains("Файлов обработано - 3.", output);
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(photos, "20210508", "IMG_20210508_1.jpg")));
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(photos, "20210509", "20210509_120000.mp4")));
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(photos, "20210510", "IMG_20210510_1.JPG")));
        // Exactly three folders: the existing 20210508 is reused rather than duplicated.
        Xunit.Assert.Equal(new[] { "20210508", "20210509", "20210510" }, System.Linq.Enumerable.Order(System.Linq.Enumerable.Select(System.IO.Directory.GetDirectories(photos), System.IO.Path.GetFileName)));
        foreach (string stays in new[] { "IMG_20210510_1.png", "IMG_19990508.jpg", "IMG_20211308.jpg" })
        {
            Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(photos, stays)), stays);
        }
    }

    [Xunit.Fact]
    public void SortsOwnFolderWithDefaultSettingsWhenStartedWithoutArgument()
    {
        // Reuses the existing app folder and only adds one file to it.
        Folder("app", null, "20210508_120000.jpg");

        string output = Run(app, "Y\n");

        Xunit.Assert.Contains("Создан новый файл настроек", output);
        Xunit.Assert.Equal("extensions:", System.IO.File.ReadAllLines(System.IO.Path.Combine(app, "settings.txt"))[0]);
        Xunit.Assert.Contains("Файлов обработано - 1.", output);
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(app, "20210508", "20210508_120000.jpg")));
    }

    [Xunit.Fact]
    public void AnswerNoShowsHelpAndMovesNothing()
    {
        // Here settings sit only in the program's folder, and the folder being sorted has none.
        System.IO.File.WriteAllLines(System.IO.Path.Combine(app, "settings.txt"), new[] { "extensions:", "mp4", "dateformats:", "VID_yyyymmdd", "." });
        string photos = Folder("photos", null, "VID_20210508.mp4");

        string output = Run(app, "n\n", photos);

        Xunit.Assert.Contains("            mp4", output);
        Xunit.Assert.Contains("Программа позволяет раскладывать файлы", output);
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(photos, "VID_20210508.mp4")));
        // No date folders are created after a "n" answer.
        Xunit.Assert.Empty(System.IO.Directory.GetDirectories(photos));
    }

    [Xunit.Fact]
    public void ReportsErrors()
    {
        // Two arguments give the count error; in the passing runs the program gets one argument or
        // none.
        Xunit.Assert.Contains("*** Неверное количество параметров программы ***", Run(app, "", "one", "two"));

        // Listing a folder that does not exist fails, and the report names the listing operation.
        Xunit.Assert.Contains("Операция: Получение списка файлов", Run(app, "Y\n", System.IO.Path.Combine(root, "missing")));

        // "ext:" stands in place of the "extensions:" header, which gives the format error before
        // any prompt, so no input is given.
        string malformed = Folder("malformed", new[] { "ext:", "jpg", "dateformats:", "yyyymmdd", "." });
        Xunit.Assert.Contains("*** Неверный формат файла ***", Run(app, "", malformed));

        string star = Folder("star", new[] { "extensions:", "jpg", "dateformats:", "*yyyymmdd", "." }, "20210508.jpg");
        Xunit.Assert.Contains("Недопустимый символ: *", Run(app, "Y\n", star));

        // The target 20210508 already holds a file of the same name. The LDFile stub's File.Move
        // throws when the target exists, so the move fails and the original stays.
        string twice = Folder("twice", new[] { "extensions:", "jpg", "dateformats:", "yyyymmdd", "." }, "20210508.jpg", "20210508/20210508.jpg");
        Xunit.Assert.Contains("*** Файл уже существует в папке назначения ***", Run(app, "Y\n", twice));
        Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(twice, "20210508.jpg")));
    }
}
