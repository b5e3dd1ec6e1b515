/// <summary>
/// Sorts the files of one folder into subfolders named after a date read from each file name, using
/// a settings file and console prompts. _Main takes the folder from the command line and calls
/// config, which loads the extension list into ext and the date patterns into dat. After the user
/// confirms, _Main lists the folder, moves the first file whose extension matches and whose name
/// fits a pattern, and restarts the scan after every move until a pass moves nothing. All methods
/// pass arguments and results through the shared static fields p1–p4 and ret instead of parameters,
/// so a caller sets them right before a call and reads ret right after, because the next call
/// overwrites them. err reports a failure described by p1–p4 and ends the program, which is how
/// every fatal check here stops.
/// </summary>
internal sealed class _SmallBasicProgram
{
    /// <summary>
    /// Window caption and first printed line; _Main later shows it in the caption followed by the
    /// chosen folder.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive title;

    /// <summary>
    /// Shared result field written by every helper. It holds a 0/1 flag from isdig, extcomp and
    /// filindir, a number from todig and strtonum, a folder name or empty text from fdate, and an
    /// array from itoa. Its meaning depends on which helper ran last.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive ret;

    /// <summary>
    /// First shared argument. Depending on the callee it is a file name, a single character or a
    /// percentage. err prints it as the folder line. fdate and strtonum overwrite it, so callers
    /// reload it after those calls.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive p1;

    /// <summary>
    /// Second shared argument. It is an extension for extcomp, a date pattern for fdate, a folder
    /// for filindir (which appends a backslash to it) or a screen row for progressbar and clearpb.
    /// err prints it as the file line.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive p2;

    /// <summary>
    /// Third shared argument, read only by err as the description of the operation that failed.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive p3;

    /// <summary>
    /// Error message for err. When it is empty, err falls back to File.LastError and prints nothing
    /// if that is empty too. It must therefore be empty when config makes its bare err calls as
    /// silent checks after a read.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive p4;

    /// <summary>
    /// Full path of the settings file in use, in the processed folder or in the program folder.
    /// fdate also passes it to err when a pattern holds a forbidden character.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive cpath;

    /// <summary>
    /// First line read from a settings file. Empty text is taken to mean the file is missing or
    /// empty, and it triggers the fallback to the next location.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive str;

    /// <summary>
    /// Loop counter shared by _Main, config and strtonum. strtonum resets it, so any loop that
    /// calls fdate needs a different counter, which is why _Main walks the date patterns with di.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive i;

    /// <summary>
    /// Allowed extensions, indexed from 1. config fills it from the lines between extensions: and
    /// dateformats:.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive ext;

    /// <summary>
    /// Counter shared by config, where it numbers the date patterns, and extcomp, where it walks
    /// characters; extcomp runs only after config is done with it.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive k;

    /// <summary>
    /// Date patterns, indexed from 1. config fills it from the lines after dateformats: up to the
    /// line holding a single dot.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive dat;

    /// <summary>
    /// Names the Small Basic stack that strtonum uses to reverse a string's characters.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive stk;

    /// <summary>
    /// Length of the text strtonum converts. It is saved before the loops because p1 is overwritten
    /// while characters are popped.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive slen;

    /// <summary>
    /// Running total built by strtonum.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive num;

    private static Microsoft.SmallBasic.Library.Primitive l;

    /// <summary>
    /// Position of the last dot found by extcomp, or 0 when the name has none.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive p;

    private static Microsoft.SmallBasic.Library.Primitive c;

    /// <summary>
    /// Year digits collected by fdate. They are kept as text so that leading zeros survive into the
    /// folder name.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fyear;

    /// <summary>
    /// Month digits collected by fdate, as text.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fmonth;

    /// <summary>
    /// Day digits collected by fdate, as text.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fday;

    /// <summary>
    /// File name being matched in fdate, saved because fdate reuses p1 to pass single characters to
    /// isdig.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fn;

    /// <summary>
    /// Position in fdate that indexes the pattern and the file name at the same time.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive ik;

    /// <summary>
    /// Character of the file name at the current fdate position.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fc;

    /// <summary>
    /// Character of the date pattern at the current fdate position.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive dc;

    /// <summary>
    /// Listing of the target subfolder that filindir searches.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive myfils;

    private static Microsoft.SmallBasic.Library.Primitive myi;

    /// <summary>
    /// 50-character label of the progress bar, drawn one cell at a time.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive per;

    private static Microsoft.SmallBasic.Library.Primitive ipb;

    /// <summary>
    /// Number of progress bar cells drawn with a blue background.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive pl;

    private static Microsoft.SmallBasic.Library.Primitive cpbi;

    private static Microsoft.SmallBasic.Library.Primitive iia;

    private static Microsoft.SmallBasic.Library.Primitive path;

    private static Microsoft.SmallBasic.Library.Primitive ans;

    /// <summary>
    /// Listing of the processed folder. Entries start as full paths, are cut to bare names while
    /// they are scanned, and are rebuilt to full paths just before a move.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fils;

    /// <summary>
    /// File count from the first listing. It stays fixed while files are moved, so the percentage
    /// is measured against the starting total.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive nfils;

    /// <summary>
    /// Screen row of the progress bar, one below the line that prints the file count.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive progressy;

    /// <summary>
    /// Number of files moved so far.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive nnf;

    /// <summary>
    /// Set to 1 when the current scan moved a file. The outer loop repeats while it is 1, and
    /// inside a scan it also tells the folder step that an existing subfolder was already used.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive opfl;

    /// <summary>
    /// Subfolders of the processed folder. The list is read again on every pass, so folders created
    /// earlier in the run are found.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive dirs;

    /// <summary>
    /// Index into fils for the current scan.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fi;

    private static Microsoft.SmallBasic.Library.Primitive tfl;

    /// <summary>
    /// Index into dat while _Main tries the date patterns.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive di;

    /// <summary>
    /// Bare name of the file being moved, used to build the target path.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive fnnn;

    /// <summary>
    /// Result of a rename or directory creation, compared with FAILED.
    /// </summary>
    private static Microsoft.SmallBasic.Library.Primitive e;

    internal static void _Main()
    {
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
        title = (Microsoft.SmallBasic.Library.Primitive)"Программа сортировки файлов фото и видео по папкам v2.01 08.05.2021 © GallaRo";

        // ret starts at 0 and p1–p4 start empty because err prints only the non-empty fields and
        // treats an empty p4 as a request to look at File.LastError.
        ret = (Microsoft.SmallBasic.Library.Primitive)0d;

        p1 = (Microsoft.SmallBasic.Library.Primitive)"";

        p2 = (Microsoft.SmallBasic.Library.Primitive)"";

        p3 = (Microsoft.SmallBasic.Library.Primitive)"";

        p4 = (Microsoft.SmallBasic.Library.Primitive)"";
        Microsoft.SmallBasic.Library.TextWindow.Title = title;
        Microsoft.SmallBasic.Library.TextWindow.BackgroundColor = (Microsoft.SmallBasic.Library.Primitive)"gray";
        // The window is cleared after the gray background is set, so the repaint uses the new
        // color.
        Microsoft.SmallBasic.Library.TextWindow.Clear();
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"black";
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(title);
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
        // With exactly one argument the folder comes from the command line, and with none it is
        // the program's own folder. Any other count is reported with a usage line and ends the
        // program.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Program.ArgumentCount == (Microsoft.SmallBasic.Library.Primitive)1d))
        {
            path = Microsoft.SmallBasic.Library.Program.GetArgument((Microsoft.SmallBasic.Library.Primitive)1d);
            Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)"Задана ");
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Program.ArgumentCount == (Microsoft.SmallBasic.Library.Primitive)0d))
        {
            path = Microsoft.SmallBasic.Library.Program.Directory;
            Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)"Текущая ");
        }
        else
        {
            p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверное количество параметров программы";
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Формат запуска программы: PhotoDir.exe имя_папки";

            err();
        }
        // The folder is shown in the caption before the backslash is added. From here on path ends
        // in a backslash, so later cuts use its length plus one as the first character of a bare
        // name. Example: with path D:\Photos\ (length 10), cutting D:\Photos\a.jpg at 11 leaves
        // a.jpg.
        Microsoft.SmallBasic.Library.TextWindow.Title = title + ((Microsoft.SmallBasic.Library.Primitive)"        " + path);
        path = path + (Microsoft.SmallBasic.Library.Primitive)"\\";
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"папка: " + path);
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");

        // config must run before the lists below are printed, because it fills ext and dat or ends
        // the program on a bad settings file.
        config();

        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Расширения: ");
        i = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= Microsoft.SmallBasic.Library.Array.GetItemCount(ext)))
        {
            // Echoes each loaded extension so the user can check the settings before confirming.
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"            " + Microsoft.SmallBasic.Library.Primitive.GetArrayValue(ext, i));
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Форматы дат: ");
        i = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= Microsoft.SmallBasic.Library.Array.GetItemCount(dat)))
        {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"             " + Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dat, i));
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"black";
        Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)"Будем обрабатывать эту папку с такими настройками? (Y/N): ");
        // Only y or Y continue. Any other answer, an empty one included, prints a short help text
        // and ends the program.
        ans = Microsoft.SmallBasic.Library.TextWindow.Read();

        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(ans != (Microsoft.SmallBasic.Library.Primitive)"y", ans != (Microsoft.SmallBasic.Library.Primitive)"Y")))
        {
            Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"darkcyan";
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"  Программа позволяет раскладывать файлы, содержащие в имени дату создания");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)" (например, фотографии), по создаваемым папкам с именами, соответствующими");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)" календарным датам формата \'ГГГГММДД\'. Программа работает в пределах папки,");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)" указанной в передаваемых параметрах.  Папку для обработки можно задать,");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)" например, перетащив ее мышкой на файл программы.");
            Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"black";
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Программа завершена.");
            Microsoft.SmallBasic.Library.TextWindow.Pause();
            Microsoft.SmallBasic.Library.Program.End();
        }
        // This first listing only supplies the starting count nfils; the scan loop lists the
        // folder again on every pass.
        fils = Microsoft.SmallBasic.Library.File.GetFiles(path);
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(fils == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
        {
            p1 = path;
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Получение списка файлов";

            p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

            err();
        }
        nfils = Microsoft.SmallBasic.Library.Array.GetItemCount(fils);
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Количество файлов - " + nfils + (Microsoft.SmallBasic.Library.Primitive)".");
        // The bar goes one row below the current cursor line, which is the line after the file
        // count.
        progressy = Microsoft.SmallBasic.Library.TextWindow.CursorTop + (Microsoft.SmallBasic.Library.Primitive)1d;
        nnf = (Microsoft.SmallBasic.Library.Primitive)0d;
        opfl = (Microsoft.SmallBasic.Library.Primitive)1d;
        // Each pass of this loop moves at most one file and then starts over with fresh listings,
        // because a move changes both the file list and the set of subfolders. The loop ends after
        // a pass that moves nothing, which leaves opfl at 0.
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(opfl == (Microsoft.SmallBasic.Library.Primitive)1d))
        {
            opfl = (Microsoft.SmallBasic.Library.Primitive)0d;
            fils = Microsoft.SmallBasic.Library.File.GetFiles(path);
            // A failed listing on any pass ends the run; files moved on earlier passes stay where
            // they are.
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(fils == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
            {
                p1 = path;
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Получение списка файлов";

                p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

                err();
            }
            // Subfolders are listed on every pass so that a date folder created on an earlier pass
            // is reused, not created again.
            dirs = Microsoft.SmallBasic.Library.File.GetDirectories(path);
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dirs == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
            {
                p1 = path;
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Получение списка подпапок";

                p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

                err();
            }
            fi = (Microsoft.SmallBasic.Library.Primitive)1d;
            while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(fi <= Microsoft.SmallBasic.Library.Array.GetItemCount(fils)))
            {
                tfl = (Microsoft.SmallBasic.Library.Primitive)0d;
                // Cuts the folder prefix off the listed path and stores the bare name back into
                // fils. extcomp, fdate and the target checks all compare bare names.
                fils = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Text.GetSubTextToEnd(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi), Microsoft.SmallBasic.Library.Text.GetLength(path) + 1d), fils, fi);
                p1 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                i = (Microsoft.SmallBasic.Library.Primitive)1d;
                // Tries each configured extension in order and stops at the first one for which
                // extcomp sets ret to 1.
                while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= Microsoft.SmallBasic.Library.Array.GetItemCount(ext)))
                {
                    p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(ext, i);

                    extcomp();
                    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)1d))
                    {
                        tfl = (Microsoft.SmallBasic.Library.Primitive)1d;
                        break;
                    }
                    i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
                }
                // ret is cleared so that a file with no matching extension skips the folder step
                // below, which runs only when ret holds a date.
                ret = (Microsoft.SmallBasic.Library.Primitive)"";
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(tfl == (Microsoft.SmallBasic.Library.Primitive)1d))
                {
                    di = (Microsoft.SmallBasic.Library.Primitive)1d;
                    // This loop uses di rather than i because fdate calls strtonum, which resets
                    // i. The first pattern that yields a date wins, and its result stays in ret.
                    while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(di <= Microsoft.SmallBasic.Library.Array.GetItemCount(dat)))
                    {
                        p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dat, di);

                        fdate();
                        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)""))
                        {
                            // fdate and strtonum overwrite p1, so the bare name is reloaded before
                            // the next pattern is tried.
                            p1 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                        }
                        else
                        {
                            break;
                        }
                        di = di + (Microsoft.SmallBasic.Library.Primitive)1d;
                    }
                }
                // ret now holds a folder name such as 20210508 built by fdate. It is compared with
                // each existing subfolder name after the folder prefix is cut off.
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret != (Microsoft.SmallBasic.Library.Primitive)""))
                {
                    i = (Microsoft.SmallBasic.Library.Primitive)1d;
                    while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= Microsoft.SmallBasic.Library.Array.GetItemCount(dirs)))
                    {
                        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == Microsoft.SmallBasic.Library.Text.GetSubTextToEnd(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dirs, i), Microsoft.SmallBasic.Library.Text.GetLength(path) + 1d)))
                        {
                            p1 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                            p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dirs, i);

                            // Checks whether a file with the same name is already in that
                            // subfolder. If one is, the run stops with an error rather than moving
                            // a file on top of it.
                            filindir();
                            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)1d))
                            {
                                p4 = (Microsoft.SmallBasic.Library.Primitive)"Файл уже существует в папке назначения";
                                p1 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dirs, i);
                                p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                                p3 = (Microsoft.SmallBasic.Library.Primitive)"Копирование файла";

                                err();
                            }
                            // Keeps the bare name for the target path and restores the full source
                            // path in fils. Example: D:\Photos\20210508_1.jpg is moved to
                            // D:\Photos\20210508\20210508_1.jpg.
                            fnnn = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                            fils = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(path + Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi), fils, fi);
                            e = LitDev.LDFile.RenameFile(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dirs, i) + ((Microsoft.SmallBasic.Library.Primitive)"\\" + fnnn));
                            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(e == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                            {
                                p1 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(dirs, i);
                                p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                                p3 = (Microsoft.SmallBasic.Library.Primitive)"Копирование файла";

                                p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

                                err();
                            }
                            // Counts the move, marks the pass as productive and leaves the
                            // subfolder search. Because opfl is now 1, the folder creation step
                            // below is skipped.
                            nnf = nnf + (Microsoft.SmallBasic.Library.Primitive)1d;
                            opfl = (Microsoft.SmallBasic.Library.Primitive)1d;
                            break;
                        }
                        i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
                    }
                    // No existing subfolder matched the date, so a folder with that name is
                    // created under path before the move. The target has no duplicate check here
                    // because the folder did not appear in this pass's listing.
                    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(opfl == (Microsoft.SmallBasic.Library.Primitive)0d))
                    {
                        e = Microsoft.SmallBasic.Library.File.CreateDirectory(path + ret);
                        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(e == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                        {
                            p1 = path + ret;
                            p3 = (Microsoft.SmallBasic.Library.Primitive)"Создание папки";

                            p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

                            err();
                        }
                        fnnn = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                        fils = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(path + Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi), fils, fi);
                        // Moves the file into the new date folder using the same name split as the
                        // move into an existing subfolder.
                        e = LitDev.LDFile.RenameFile(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi), path + (ret + ((Microsoft.SmallBasic.Library.Primitive)"\\" + fnnn)));
                        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(e == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                        {
                            p1 = path + ret;
                            p2 = Microsoft.SmallBasic.Library.Primitive.GetArrayValue(fils, fi);
                            p3 = (Microsoft.SmallBasic.Library.Primitive)"Копирование файла";

                            p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка";

                            err();
                        }
                        nnf = nnf + (Microsoft.SmallBasic.Library.Primitive)1d;
                        opfl = (Microsoft.SmallBasic.Library.Primitive)1d;
                    }
                }
                // After any move the file loop is left at once and the progress bar is redrawn;
                // the outer loop then lists the folder again. Example: 3 files moved out of 12
                // listed at the start gives 100 * 3 / 12 = 25.
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(opfl == (Microsoft.SmallBasic.Library.Primitive)1d))
                {
                    p1 = (Microsoft.SmallBasic.Library.Primitive)100d * nnf / nfils;
                    p2 = progressy;
                    progressbar();
                    break;
                }
                fi = fi + (Microsoft.SmallBasic.Library.Primitive)1d;
            }
        }
        p2 = progressy;
        // Blanks the bar's row and leaves the cursor at its start, so the summary is printed over
        // the place where the bar was.
        clearpb();

        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Файлов обработано - " + nnf + (Microsoft.SmallBasic.Library.Primitive)".");
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"");
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Работа программы успешно завершена.");
        Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)"Нажмите любую клавишу для продолжения... / ");
        Microsoft.SmallBasic.Library.TextWindow.Pause();
        Microsoft.SmallBasic.Library.Program.End();

        Microsoft.SmallBasic.Library.TextWindow.PauseIfVisible();
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
    }

    /// <summary>
    /// Reports a failure from the shared fields and ends the program. p4 is the message, p3 the
    /// operation, p1 the folder and p2 the file, and each is printed only when it is not empty. The
    /// method returns without output only when p4 and File.LastError are both empty, which lets
    /// callers use a bare call as a check after a file operation.
    /// </summary>
    internal static void err()
    {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p4 == (Microsoft.SmallBasic.Library.Primitive)""))
        {
            p4 = Microsoft.SmallBasic.Library.File.LastError;
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p4 == (Microsoft.SmallBasic.Library.Primitive)""))
            {
                return;
            }
        }
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"darkred";
        Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"*** " + p4 + (Microsoft.SmallBasic.Library.Primitive)" ***");
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"black";
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p3 != (Microsoft.SmallBasic.Library.Primitive)""))
        {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Операция: " + p3);
        }
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 != (Microsoft.SmallBasic.Library.Primitive)""))
        {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Папка: " + p1);
        }
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p2 != (Microsoft.SmallBasic.Library.Primitive)""))
        {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Файл: " + p2);
        }
        // Waits for a key so the message stays visible, then ends the program, so callers treat
        // every reported error as fatal.
        Microsoft.SmallBasic.Library.TextWindow.Pause();
        Microsoft.SmallBasic.Library.Program.End();
    }

    /// <summary>
    /// Loads the settings into ext and dat. It looks for settings.txt first in the folder given on
    /// the command line, or in the program folder when there is none, and then in the program
    /// folder. It writes a default file there when both are missing or empty, then checks the
    /// layout and ends the program through err on any deviation.
    /// </summary>
    internal static void config()
    {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Program.ArgumentCount == (Microsoft.SmallBasic.Library.Primitive)1d))
        {
            cpath = Microsoft.SmallBasic.Library.Program.GetArgument((Microsoft.SmallBasic.Library.Primitive)1d);
        }
        else
        {
            cpath = Microsoft.SmallBasic.Library.Program.Directory;
        }
        cpath = cpath + (Microsoft.SmallBasic.Library.Primitive)"\\settings.txt";
        str = Microsoft.SmallBasic.Library.File.ReadLine(cpath, (Microsoft.SmallBasic.Library.Primitive)1d);
        p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение настроек";
        p2 = cpath;
        // A bare err call with p4 still empty, so it reports only when File.LastError holds a
        // message from the read above.
        err();
        // An empty first line counts as no settings file, and the program folder is tried next.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(str == (Microsoft.SmallBasic.Library.Primitive)""))
        {
            cpath = Microsoft.SmallBasic.Library.Program.Directory;
            cpath = cpath + (Microsoft.SmallBasic.Library.Primitive)"\\settings.txt";
            str = Microsoft.SmallBasic.Library.File.ReadLine(cpath, (Microsoft.SmallBasic.Library.Primitive)1d);
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение настроек";
            p2 = cpath;
            err();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(str == (Microsoft.SmallBasic.Library.Primitive)""))
            {
                // Writes the default layout: extensions:, one extension jpg, dateformats:, one
                // pattern yyyymmdd and the closing dot, followed by help text that parsing never
                // reaches because it stops at the dot. Only the first, fifth and fifteenth writes
                // are checked for FAILED.
                p4 = Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)1d, (Microsoft.SmallBasic.Library.Primitive)"extensions:");
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p4 == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                {
                    p2 = cpath;
                    p3 = (Microsoft.SmallBasic.Library.Primitive)"Создание файла настроек";

                    err();
                }
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)2d, (Microsoft.SmallBasic.Library.Primitive)"jpg");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)3d, (Microsoft.SmallBasic.Library.Primitive)"dateformats:");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)4d, (Microsoft.SmallBasic.Library.Primitive)"yyyymmdd");
                p4 = Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)5d, (Microsoft.SmallBasic.Library.Primitive)".");
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p4 == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                {
                    p2 = cpath;
                    p3 = (Microsoft.SmallBasic.Library.Primitive)"Создание файла настроек";

                    err();
                }
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)6d, (Microsoft.SmallBasic.Library.Primitive)"");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)7d, (Microsoft.SmallBasic.Library.Primitive)"*** Файл настроек программы сортировки файлов по датам. ***");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)8d, (Microsoft.SmallBasic.Library.Primitive)"");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)9d, (Microsoft.SmallBasic.Library.Primitive)"Файл настроек может находиться в папке программы и/или в обрабатываемой папке, но первым используется тот, что находится в обрабатываемой папке.");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)10d, (Microsoft.SmallBasic.Library.Primitive)"Пробелы (если они не часть формата даты) и пустые строки до точки - не допускаются!");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)11d, (Microsoft.SmallBasic.Library.Primitive)"Раздел extensions содержит список расширений файлов - по 1-му в строке.");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)12d, (Microsoft.SmallBasic.Library.Primitive)"Расширения - только в нижнем регистре! Без точек!");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)13d, (Microsoft.SmallBasic.Library.Primitive)"Раздел  dateformats содержит форматы дат - по 1-му в строке.");
                Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)14d, (Microsoft.SmallBasic.Library.Primitive)"Форматы дат - в нижнем регистре! \'y\' - одна цифра года (всего 4), \'m\' - одна цифра месяца (всего 2), \'d\' - одна цифра даты (всего 2), \'?\' - любой символ, любой другой символ - должен присутствовать в имени файла.");
                p4 = Microsoft.SmallBasic.Library.File.WriteLine(cpath, (Microsoft.SmallBasic.Library.Primitive)15d, (Microsoft.SmallBasic.Library.Primitive)"В конце списка настроек должна быть строка, содержащая одну точку. ");
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p4 == (Microsoft.SmallBasic.Library.Primitive)"FAILED"))
                {
                    p2 = cpath;
                    p3 = (Microsoft.SmallBasic.Library.Primitive)"Создание файла настроек";

                    err();
                }
                Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"darkred";
                Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"*** Файл настроек не найден! ***");
                Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"black";
                Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)"Создан новый файл настроек: " + cpath);
            }
        }
        i = (Microsoft.SmallBasic.Library.Primitive)1d;
        str = Microsoft.SmallBasic.Library.File.ReadLine(cpath, i);
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(str != (Microsoft.SmallBasic.Library.Primitive)"extensions:"))
        {
            p2 = cpath;
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение файла настроек";

            p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверный формат файла";

            err();
        }
        i = (Microsoft.SmallBasic.Library.Primitive)2d;
        // Any empty line is rejected. This is also what stops the scan when the file has no
        // dateformats: line, because the line read then comes back empty.
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i) != (Microsoft.SmallBasic.Library.Primitive)"dateformats:"))
        {
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i) == (Microsoft.SmallBasic.Library.Primitive)""))
            {
                p2 = cpath;
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение файла настроек";

                p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверный формат файла";

                err();
            }
            ext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i), ext, i - (Microsoft.SmallBasic.Library.Primitive)1d);
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        // If i is still 2, dateformats: came right after extensions: and no extension was given.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i == (Microsoft.SmallBasic.Library.Primitive)2d))
        {
            p2 = cpath;
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение файла настроек";

            p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверный формат файла";

            err();
        }
        i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        k = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i) != (Microsoft.SmallBasic.Library.Primitive)"."))
        {
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i) == (Microsoft.SmallBasic.Library.Primitive)""))
            {
                p2 = cpath;
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение файла настроек";

                p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверный формат файла";

                err();
            }
            dat = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.File.ReadLine(cpath, i), dat, k);
            k = k + (Microsoft.SmallBasic.Library.Primitive)1d;
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        // If k is still 1, the dot came right after dateformats: and no pattern was given.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(k == (Microsoft.SmallBasic.Library.Primitive)1d))
        {
            p2 = cpath;
            p3 = (Microsoft.SmallBasic.Library.Primitive)"Чтение файла настроек";

            p4 = (Microsoft.SmallBasic.Library.Primitive)"Неверный формат файла";

            err();
        }
    }

    /// <summary>
    /// Sets ret to 1 when p1 equals one of the digit strings 0 to 9, and to 0 otherwise. fdate
    /// calls it for each pattern digit, and strtonum calls it before todig.
    /// </summary>
    internal static void isdig()
    {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(p1 == (Microsoft.SmallBasic.Library.Primitive)"0", p1 == (Microsoft.SmallBasic.Library.Primitive)"1"), p1 == (Microsoft.SmallBasic.Library.Primitive)"2"), p1 == (Microsoft.SmallBasic.Library.Primitive)"3"), p1 == (Microsoft.SmallBasic.Library.Primitive)"4"), p1 == (Microsoft.SmallBasic.Library.Primitive)"5"), p1 == (Microsoft.SmallBasic.Library.Primitive)"6"), p1 == (Microsoft.SmallBasic.Library.Primitive)"7"), p1 == (Microsoft.SmallBasic.Library.Primitive)"8"), p1 == (Microsoft.SmallBasic.Library.Primitive)"9")))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        else
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)0d;
        }
    }

    /// <summary>
    /// Maps a digit string in p1 to its value in ret. Anything else gives 13, a value above 9 that
    /// strtonum treats as a conversion error.
    /// </summary>
    internal static void todig()
    {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"0"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)0d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"1"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"2"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)2d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"3"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)3d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"4"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)4d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"5"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)5d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"6"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)6d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"7"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)7d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"8"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)8d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == (Microsoft.SmallBasic.Library.Primitive)"9"))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)9d;
        }
        else
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)13d;
        }
    }

    /// <summary>
    /// Converts the digit text in p1 to a number in ret. Characters are pushed onto a stack left to
    /// right and popped right to left, so the i-th popped character is the digit worth 10 to the
    /// power i − 1. Example: 2021 gives 1×1 + 2×10 + 0×100 + 2×1000 = 2021. Empty text yields 0. A
    /// non-digit is reported through err and ends the program. The method overwrites p1 and the
    /// shared counter i.
    /// </summary>
    internal static void strtonum()
    {
        stk = (Microsoft.SmallBasic.Library.Primitive)"";
        slen = Microsoft.SmallBasic.Library.Text.GetLength(p1);
        i = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= slen))
        {
            Microsoft.SmallBasic.Library.Stack.PushValue(stk, Microsoft.SmallBasic.Library.Text.GetSubText(p1, i, (Microsoft.SmallBasic.Library.Primitive)1d));
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        num = (Microsoft.SmallBasic.Library.Primitive)0d;
        i = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= slen))
        {
            p1 = Microsoft.SmallBasic.Library.Stack.PopValue(stk);

            isdig();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)0d))
            {
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Преобразование символа " + (p1 + (Microsoft.SmallBasic.Library.Primitive)" в число");
                p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка!";

                err();
            }
            todig();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret > (Microsoft.SmallBasic.Library.Primitive)9d))
            {
                p3 = (Microsoft.SmallBasic.Library.Primitive)"Преобразование символа " + (p1 + (Microsoft.SmallBasic.Library.Primitive)" в число");
                p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка!";

                err();
            }
            num = num + ret * Microsoft.SmallBasic.Library.Math.Power((Microsoft.SmallBasic.Library.Primitive)10d, i - (Microsoft.SmallBasic.Library.Primitive)1d);
            i = i + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        ret = num;
    }

    /// <summary>
    /// Sets ret to 1 when the text after the last dot in p1, in lower case, equals p2, and to 0
    /// when there is no dot or no match. Example: "a.b.JPG" gives "jpg".
    /// </summary>
    internal static void extcomp()
    {
        l = Microsoft.SmallBasic.Library.Text.GetLength(p1);
        p = (Microsoft.SmallBasic.Library.Primitive)0d;
        k = (Microsoft.SmallBasic.Library.Primitive)1d;
        // Every dot updates p, so p ends at the last dot, and it stays 0 when the name has none.
        // Example: dots at positions 4 and 9 give p = 9, and the extension starts at position 10.
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(k <= l))
        {
            c = Microsoft.SmallBasic.Library.Text.GetSubText(p1, k, (Microsoft.SmallBasic.Library.Primitive)1d);
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(c == (Microsoft.SmallBasic.Library.Primitive)"."))
            {
                p = k;
            }
            k = k + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p == (Microsoft.SmallBasic.Library.Primitive)0d))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)0d;
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Text.ConvertToLowerCase(Microsoft.SmallBasic.Library.Text.GetSubTextToEnd(p1, p + (Microsoft.SmallBasic.Library.Primitive)1d)) == p2))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        else
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)0d;
        }
    }

    /// <summary>
    /// Tries to read a date from the start of the file name in p1 using the pattern in p2. It sets
    /// ret to the folder name as text, or to empty text when the name does not fit. The pattern is
    /// walked position by position against the same position in the name, and characters beyond the
    /// pattern's length are ignored. y, m and d need a digit and ? accepts anything. Other
    /// characters must match exactly, except *, backslash, colon and slash, which are reported as a
    /// settings error and end the program.
    /// </summary>
    internal static void fdate()
    {
        fyear = (Microsoft.SmallBasic.Library.Primitive)"";
        fmonth = (Microsoft.SmallBasic.Library.Primitive)"";
        fday = (Microsoft.SmallBasic.Library.Primitive)"";
        fn = p1;
        ik = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ik <= Microsoft.SmallBasic.Library.Text.GetLength(p2)))
        {
            fc = Microsoft.SmallBasic.Library.Text.GetSubText(fn, ik, (Microsoft.SmallBasic.Library.Primitive)1d);
            dc = Microsoft.SmallBasic.Library.Text.GetSubText(p2, ik, (Microsoft.SmallBasic.Library.Primitive)1d);
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dc == (Microsoft.SmallBasic.Library.Primitive)"y"))
            {
                p1 = fc;

                isdig();
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)0d))
                {
                    ret = (Microsoft.SmallBasic.Library.Primitive)"";
                    return;
                }
                fyear = Microsoft.SmallBasic.Library.Text.Append(fyear, fc);
            }
            else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dc == (Microsoft.SmallBasic.Library.Primitive)"m"))
            {
                p1 = fc;

                isdig();
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)0d))
                {
                    ret = (Microsoft.SmallBasic.Library.Primitive)"";
                    return;
                }
                fmonth = Microsoft.SmallBasic.Library.Text.Append(fmonth, fc);
            }
            else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dc == (Microsoft.SmallBasic.Library.Primitive)"d"))
            {
                p1 = fc;

                isdig();
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ret == (Microsoft.SmallBasic.Library.Primitive)0d))
                {
                    ret = (Microsoft.SmallBasic.Library.Primitive)"";
                    return;
                }
                fday = Microsoft.SmallBasic.Library.Text.Append(fday, fc);
            }
            else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dc != (Microsoft.SmallBasic.Library.Primitive)"?"))
            {
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(dc == (Microsoft.SmallBasic.Library.Primitive)"*", dc == (Microsoft.SmallBasic.Library.Primitive)"\\"), dc == (Microsoft.SmallBasic.Library.Primitive)":"), dc == (Microsoft.SmallBasic.Library.Primitive)"/")))
                {
                    // p3 carries the settings path here, so err prints it on its operation line.
                    p3 = cpath;
                    p4 = (Microsoft.SmallBasic.Library.Primitive)"Ошибка в файле конфигурации! Недопустимый символ: " + dc;

                    err();
                }
                else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(dc != fc))
                {
                    ret = (Microsoft.SmallBasic.Library.Primitive)"";
                    return;
                }
            }

            ik = ik + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        // The collected digits are checked as numbers: the year from 2000 up to the current
        // Clock.Year, the month from 1 to 12, and the day from 1 to 31 with no per-month check.
        // Example: yyyymmdd on 20210508_1234.jpg collects 2021, 05 and 08 and gives 20210508. A yy
        // pattern collects only 21 and fails the year range. A pattern without m leaves the month
        // empty, which converts to 0 and fails.
        p1 = fyear;

        strtonum();
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(ret > Microsoft.SmallBasic.Library.Clock.Year, ret < (Microsoft.SmallBasic.Library.Primitive)2000d)))
        {
            ret = (Microsoft.SmallBasic.Library.Primitive)"";
        }
        else
        {
            p1 = fmonth;

            strtonum();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(ret < (Microsoft.SmallBasic.Library.Primitive)1d, ret > (Microsoft.SmallBasic.Library.Primitive)12d)))
            {
                ret = (Microsoft.SmallBasic.Library.Primitive)"";
            }
            else
            {
                p1 = fday;

                strtonum();
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(ret < (Microsoft.SmallBasic.Library.Primitive)1d, ret > (Microsoft.SmallBasic.Library.Primitive)31d)))
                {
                    ret = (Microsoft.SmallBasic.Library.Primitive)"";
                }
                else
                {
                    // The folder name is joined from the digit texts, not from the numbers, so the
                    // month keeps its leading zero: 05 rather than 5.
                    ret = Microsoft.SmallBasic.Library.Text.Append(fyear, fmonth);
                    ret = Microsoft.SmallBasic.Library.Text.Append(ret, fday);
                }
            }
        }
    }

    /// <summary>
    /// Sets ret to 1 when the bare name in p1 appears among the files of folder p2, and to 0
    /// otherwise. It appends a backslash to p2 so that cutting each listed path at the length of p2
    /// plus one leaves a bare name. The change to p2 is still there when control returns to the
    /// caller.
    /// </summary>
    internal static void filindir()
    {
        ret = (Microsoft.SmallBasic.Library.Primitive)0d;
        p2 = p2 + (Microsoft.SmallBasic.Library.Primitive)"\\";
        myfils = Microsoft.SmallBasic.Library.File.GetFiles(p2);
        myi = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(myi <= Microsoft.SmallBasic.Library.Array.GetItemCount(myfils)))
        {
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 == Microsoft.SmallBasic.Library.Text.GetSubTextToEnd(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(myfils, myi), Microsoft.SmallBasic.Library.Text.GetLength(p2) + 1d)))
            {
                ret = (Microsoft.SmallBasic.Library.Primitive)1d;
            }
            myi = myi + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
    }

    /// <summary>
    /// Draws a 50-cell bar at column 15 of row p2 for the percentage in p1. The label is 24 spaces,
    /// the rounded percentage right-aligned in three characters, a percent sign and 22 spaces, 50
    /// characters in all, so the number sits near the middle. The first round(p1 / 2) cells get a
    /// blue background and the rest black. Example: 3 of 7 files gives 42.86, so 21 cells are blue
    /// and the label shows 43%.
    /// </summary>
    internal static void progressbar()
    {
        per = (Microsoft.SmallBasic.Library.Primitive)"";
        ipb = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ipb <= (Microsoft.SmallBasic.Library.Primitive)24d))
        {
            per = per + (Microsoft.SmallBasic.Library.Primitive)" ";
            ipb = ipb + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        pl = Microsoft.SmallBasic.Library.Math.Round(p1 / (Microsoft.SmallBasic.Library.Primitive)2d);
        p1 = Microsoft.SmallBasic.Library.Math.Round(p1);
        // Padding keeps the number three characters wide: two spaces before one digit, one before
        // two digits, and none for 100.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(p1 <= (Microsoft.SmallBasic.Library.Primitive)9d))
        {
            per = per + (Microsoft.SmallBasic.Library.Primitive)"  ";
            per = Microsoft.SmallBasic.Library.Text.Append(per, p1);
        }
        else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(p1 > (Microsoft.SmallBasic.Library.Primitive)9d, p1 < (Microsoft.SmallBasic.Library.Primitive)100d)))
        {
            per = per + (Microsoft.SmallBasic.Library.Primitive)" ";
            per = Microsoft.SmallBasic.Library.Text.Append(per, p1);
        }
        else
        {
            per = Microsoft.SmallBasic.Library.Text.Append(per, p1);
        }
        per = Microsoft.SmallBasic.Library.Text.Append(per, (Microsoft.SmallBasic.Library.Primitive)"%");
        ipb = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ipb <= (Microsoft.SmallBasic.Library.Primitive)22d))
        {
            per = per + (Microsoft.SmallBasic.Library.Primitive)" ";
            ipb = ipb + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"yellow";
        Microsoft.SmallBasic.Library.TextWindow.CursorTop = p2;
        Microsoft.SmallBasic.Library.TextWindow.CursorLeft = (Microsoft.SmallBasic.Library.Primitive)15d;
        ipb = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ipb <= (Microsoft.SmallBasic.Library.Primitive)50d))
        {
            Microsoft.SmallBasic.Library.TextWindow.BackgroundColor = (Microsoft.SmallBasic.Library.Primitive)"Black";
            // Background color is chosen per cell, which is why the label is written one character
            // at a time.
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(ipb <= pl))
            {
                Microsoft.SmallBasic.Library.TextWindow.BackgroundColor = (Microsoft.SmallBasic.Library.Primitive)"Blue";
            }
            Microsoft.SmallBasic.Library.TextWindow.Write(Microsoft.SmallBasic.Library.Text.GetSubText(per, ipb, (Microsoft.SmallBasic.Library.Primitive)1d));
            ipb = ipb + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
    }

    /// <summary>
    /// Writes 78 spaces over row p2 in the normal gray and black colors, which covers the bar drawn
    /// from column 15 to 64, and leaves the cursor at the start of that row.
    /// </summary>
    internal static void clearpb()
    {
        Microsoft.SmallBasic.Library.TextWindow.BackgroundColor = (Microsoft.SmallBasic.Library.Primitive)"Gray";
        Microsoft.SmallBasic.Library.TextWindow.ForegroundColor = (Microsoft.SmallBasic.Library.Primitive)"Black";
        Microsoft.SmallBasic.Library.TextWindow.CursorTop = p2;
        Microsoft.SmallBasic.Library.TextWindow.CursorLeft = (Microsoft.SmallBasic.Library.Primitive)0d;
        cpbi = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(cpbi <= (Microsoft.SmallBasic.Library.Primitive)78d))
        {
            Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)" ");
            cpbi = cpbi + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
        Microsoft.SmallBasic.Library.TextWindow.CursorLeft = (Microsoft.SmallBasic.Library.Primitive)0d;
    }

    /// <summary>
    /// Splits the text form of p1 into an array in ret with one character per index, starting at 1.
    /// Example: 2021 gives ret[1] = 2, ret[2] = 0, ret[3] = 2 and ret[4] = 1.
    /// </summary>
    internal static void itoa()
    {
        p1 = Microsoft.SmallBasic.Library.Text.Append((Microsoft.SmallBasic.Library.Primitive)"", p1);
        iia = (Microsoft.SmallBasic.Library.Primitive)1d;
        while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(iia <= Microsoft.SmallBasic.Library.Text.GetLength(p1)))
        {
            ret = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Text.GetSubText(p1, iia, (Microsoft.SmallBasic.Library.Primitive)1d), ret, iia);
            iia = iia + (Microsoft.SmallBasic.Library.Primitive)1d;
        }
    }
}
