/*
 * Backs the settings window. ConfigViewModel builds a resolution list from the first display
 * output that offers usable modes, exposes bindable options, writes them as JSON to a Config
 * folder beside the executable and reads them back. Selections are shared ConfigModel items from
 * the Src.Model.Config lists, so the file stores list positions, and loading clamps each position
 * into range. Changing the language switches the culture and re-assigns the other selections so
 * they redisplay. Saving can end the application or start one of two executables before shutdown.
 */
using System;
using System.IO;
using System.Text.Json;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Windows;
using System.Diagnostics;
using System.Reflection;

using SharpDX.DXGI;

namespace IchigoLauncher.Properties
{
    /// <summary>
    /// One candidate resolution; Aspect holds the distance of its width/height ratio from the
    /// target ratio, not the ratio itself.
    /// </summary>
    public class DispMode
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public float Aspect { get; set; }
    }

    /// <summary>
    /// Shape of the saved JSON; property names become the file's keys, and keys missing from an
    /// older file deserialize to default values.
    /// </summary>
    public class OutputData
    {
        public bool Vsync {get;set;}
        public int Aniso {get;set;}
        public int Dof {get;set;}
        public int Rubi {get;set;}
        public int ScreenMode {get;set;}
        public int Resolution {get;set;}
        public int AntiAlias {get;set;}
        public int Shadow {get;set;}
        public int Language {get;set;}
        public bool Compatibility { get; set; }
    }

    /// <summary>
    /// Construction enumerates display hardware, applies defaults and then loads or creates the
    /// save file.
    /// </summary>
    public class ConfigViewModel : INotifyPropertyChanged
    {
        protected void OnPropertyChanged([CallerMemberName]string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Fills ResolutionList with at most num distinct sizes closest in aspect to targetAspect,
        /// skipping modes smaller than minWidth x minHeight, then orders them by width and then
        /// height; returns false when none qualify.
        /// </summary>
        private bool CreateResolutionList(uint num, float targetAspect, uint minWidth, uint minHeight)
        {
            // A new list on every call, so no earlier entries carry over.
            ResolutionList = new List<Src.Model.ConfigModel>();

            List<DispMode> dispModeList = new List<DispMode>();

            // The DXGI factory is the entry point to adapters and, through them, to their outputs.
            var factory = new Factory1();
            var adapters = factory.Adapters;
            foreach (var adapter in adapters)
            {
                var outputs = adapter.Outputs;
                foreach (var output in outputs)
                {
                    // The Interlaced and Scaling flags widen the enumeration; the checks below
                    // then drop stretched and non-progressive modes.
                    var displayModeList = output.GetDisplayModeList(Format.R8G8B8A8_UNorm, DisplayModeEnumerationFlags.Interlaced | DisplayModeEnumerationFlags.Scaling);
                    for (int i = 0; i < displayModeList.Length; i++)
                    {
                        var displayMode = displayModeList[i];
                        // Only unstretched modes are kept: unspecified or centered scaling.
                        if (displayMode.Scaling != DisplayModeScaling.Unspecified && displayMode.Scaling != DisplayModeScaling.Centered)
                            continue;
                        if (displayMode.ScanlineOrdering != DisplayModeScanlineOrder.Progressive)
                            continue;
                        // A mode too small in either dimension is dropped, e.g. 1280x600 against a
                        // 1280x720 minimum.
                        if (displayMode.Width < minWidth || displayMode.Height < minHeight)
                            continue;
                        // A size listed at several refresh rates is kept once, and its aspect is
                        // the same whichever entry is kept.
                        if (dispModeList.Find(n=> n.Width == displayMode.Width && n.Height == displayMode.Height) != null)
                            continue;

                        // With a 16/9 target (about 1.7778), 1920x1080 gives 0 and 1280x1024 gives
                        // |1.25 - 1.7778|, about 0.5278.
                        var aspect = Math.Abs((float)displayMode.Width / displayMode.Height - targetAspect);

                        dispModeList.Add(new DispMode { Width = displayMode.Width, Height = displayMode.Height, Aspect = aspect });
                    }

                    // Leaves at the first output that has a usable mode, and the check below
                    // at its adapter.
                    if (dispModeList.Count > 0)
                        break;
                }
                // Each Outputs and Adapters call gives new COM objects; each array is released
                // after its loop.
                foreach (var output in outputs)
                    output.Dispose();
                if (dispModeList.Count > 0)
                    break;
            }
            foreach (var adapter in adapters)
                adapter.Dispose();
            factory.Dispose();
            // Closest aspect first; the difference is scaled by 100000 before truncation, so gaps
            // under 0.00001 count as equal, and 0 against 0.5278 yields -52777, putting the first
            // item ahead.
            dispModeList.Sort((a, b) =>
            {
                return (int)((a.Aspect - b.Aspect) * 100000);
            });

            // With five allowed and eight candidates, only the five best aspect matches remain.
            if(dispModeList.Count > num)
            {
                dispModeList = dispModeList.GetRange(0, (int)num);
            }

            // The final order is ascending by width, then height, so the last entry has the
            // largest width, which ResetToDefault selects.
            dispModeList.Sort((a, b) =>
            {
                if (a.Width == b.Width)
                {
                    return a.Height - b.Height;
                }
                else
                {
                    return a.Width - b.Width;
                }
            });

            int index = 0;

            foreach (var item in dispModeList)
            {
                
                // item is a fresh variable on each iteration, so each lambda captures its own
                // mode; IDs run 0..n-1 and match list positions.
                ResolutionList.Add(new Src.Model.ConfigModel { ID = index, Name = () => { return item.Width.ToString() + "x" + item.Height.ToString(); } });

                index++;
            }


            return ResolutionList.Count > 0;
        }

        /// <summary>
        /// Order matters: ResetToDefault indexes ResolutionList, so the list must exist first, and
        /// defaults come before Load so that a missing file is written with them.
        /// </summary>
        public ConfigViewModel()
        {
            // Targets 16:9 at no less than 1280x720 and keeps up to five sizes.
            if (!CreateResolutionList(MaxResolutionNum, 16.0f / 9, TargetWidth, TargetHeight))
            {
                // Exit only asks the application to shut down; the return skips ResetToDefault,
                // which would index an empty list.
                Exit();
                return;
            }
            ResetToDefault();
            SelectScreenMode = Src.Model.Config.ScreenMode[0];
            // The stored language starts as null, so this assignment runs the full setter: culture
            // switch, list refresh and IsEnableRubi.
            SelectLanguageMode = Src.Model.Config.LanguageMode[0];
            // Load may replace any of these values, including the language.
            Load();
        }

        ~ConfigViewModel()
        {
        }

        public List<Src.Model.ConfigModel> ResolutionList { get; set; }

        private bool __IsUseVsync;
        /// <summary>
        /// Like the other bindable properties here, the setter raises PropertyChanged even when the
        /// value is unchanged.
        /// </summary>
        public bool IsUseVsync
        {
            get => __IsUseVsync;
            set
            {
                __IsUseVsync = value;
                OnPropertyChanged();
            }
        }
        private bool __IsUseDof;
        public bool IsUseDof
        {
            get => __IsUseDof;
            set
            {
                __IsUseDof = value;
                OnPropertyChanged();
            }
        }

        private bool __IsUseAniso;
        public bool IsUseAniso
        {
            get => __IsUseAniso;
            set
            {
                __IsUseAniso = value;
                OnPropertyChanged();
            }
        }

        private bool __IsUseRubi;
        public bool IsUseRubi
        {
            get => __IsUseRubi;
            set
            {
                __IsUseRubi = value;
                OnPropertyChanged();
            }
        }

        private Src.Model.ConfigModel __SelectScreenMode;
        public Src.Model.ConfigModel SelectScreenMode
        {
            get => __SelectScreenMode;
            set
            {
                __SelectScreenMode = value;

                // Index 1 of the screen modes disables the resolution choice; any other value,
                // including the Null sentinel, enables it.
                IsEnableResolution = value != Src.Model.Config.ScreenMode[1];

                OnPropertyChanged();
            }
        }

        private Src.Model.ConfigModel __SelectAntialiasMode;
        public Src.Model.ConfigModel SelectAntialiasMode
        {
            get => __SelectAntialiasMode;
            set
            {
                __SelectAntialiasMode = value;
                OnPropertyChanged();
            }
        }

        private Src.Model.ConfigModel __SelectShadowMode;
        public Src.Model.ConfigModel SelectShadowMode
        {
            get => __SelectShadowMode;
            set
            {
                __SelectShadowMode = value;
                OnPropertyChanged();
            }
        }

        private Src.Model.ConfigModel __SelectLanguageMode;
        public Src.Model.ConfigModel SelectLanguageMode
        {
            get => __SelectLanguageMode;
            set
            {
                // Re-selecting the current language skips the culture switch and the refresh.
                if (__SelectLanguageMode == value)
                    return;
                // The Null sentinel is stored and announced without touching the culture or the
                // other selections.
                if (value == Src.Model.ConfigModel.Null)
                {
                    __SelectLanguageMode = value;
                    OnPropertyChanged();
                    return;
                }

                // The rubi option is enabled only for the first language in the list.
                IsEnableRubi = value == Src.Model.Config.LanguageMode[0];

                // value.ID selects the culture name from LanguageLocale, so the IDs must line up
                // with that list.
                LanguageSelecter.Current.ChangeCulture(Src.Model.Config.LanguageLocale[value.ID]);

                //Src.Model.ConfigModel.Null変更して強制更新
                Src.Model.Config.ScreenMode.Update();
                Src.Model.Config.AntialiasMode.Update();
                Src.Model.Config.ShadowMode.Update();

                // Assigning Null and then the old item makes the setter raise PropertyChanged
                // twice, so bound selectors see a change and redisplay the item; screen mode also
                // recomputes IsEnableResolution, ending at its former value.
                var sw = SelectScreenMode;
                SelectScreenMode = Src.Model.ConfigModel.Null;
                SelectScreenMode = sw;

                var aa = SelectAntialiasMode;
                SelectAntialiasMode = Src.Model.ConfigModel.Null;
                SelectAntialiasMode = aa;

                var shadow = SelectShadowMode;
                SelectShadowMode = Src.Model.ConfigModel.Null;
                SelectShadowMode = shadow;

                // Stored only after the refresh and without OnPropertyChanged; the LanguageMode
                // list update follows instead.
                __SelectLanguageMode = value;

                Src.Model.Config.LanguageMode.Update();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Written to the Config subfolder beside the executable; see GetSavePath.
        /// </summary>
        private const string OutputFileName = "SystemConfig.cfg";
        /// <summary>
        /// Started by SaveAndStart when IsUseCompatibilityMode is false; the name below is used
        /// when it is true.
        /// </summary>
        private const string StartProcessName = "STORY OF SEASONS Friends of Mineral Town";
        private const string StartCompatibilityProcessName = "STORY OF SEASONS Friends of Mineral Town_Compatibility";
        private const uint TargetWidth = 1280;
        private const uint TargetHeight = 720;
        /// <summary>
        /// Upper limit on the number of resolution entries offered.
        /// </summary>
        private const uint MaxResolutionNum = 5;

        /// <summary>
        /// Set only through the SelectScreenMode setter.
        /// </summary>
        private bool _IsEnableResolution;
        public bool IsEnableResolution
        {
            get => _IsEnableResolution;
            set
            {
                _IsEnableResolution = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set only through the SelectLanguageMode setter.
        /// </summary>
        private bool _IsEnableRubi;
        public bool IsEnableRubi
        {
            get => _IsEnableRubi;
            set
            {
                _IsEnableRubi = value;
                OnPropertyChanged();
            }
        }

        private bool _IsUseCompatibilityMode;
        public bool IsUseCompatibilityMode
        {
            get => _IsUseCompatibilityMode;
            set
            {
                _IsUseCompatibilityMode = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Holds one of the ResolutionList items; Save stores its position, not its size.
        /// </summary>
        private Src.Model.ConfigModel _SelectResolution;
        public Src.Model.ConfigModel SelectResolution
        {
            get => _SelectResolution;
            set
            {
                _SelectResolution = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// If Save throws, Exit is skipped, and the App dispatcher handler then shows the message
        /// and shuts the application down.
        /// </summary>
        public void SaveAndExit()
        {
            Save();
            Exit();
        }

        /// <summary>
        /// Saves, starts the chosen executable and then shuts down; if Process.Start throws, the
        /// App handler shows the error and shuts down instead.
        /// </summary>
        public void SaveAndStart()
        {
            Save();

            ProcessStartInfo processStartInfo = new ProcessStartInfo();

            if (IsUseCompatibilityMode)
            {
                processStartInfo.FileName = StartCompatibilityProcessName;
            }
            else
            {
                processStartInfo.FileName = StartProcessName;
            }

            Process.Start(processStartInfo);
            

            Exit();
        }

        /// <summary>
        /// Applies the defaults: index 1 for antialias and shadow, the first screen mode and the
        /// widest resolution; the language is left as it is.
        /// </summary>
        public void ResetToDefault()
        {
            IsUseVsync = true;
            IsUseAniso = true;
            IsUseDof = true;


            SelectAntialiasMode = Src.Model.Config.AntialiasMode[1];
            SelectShadowMode = Src.Model.Config.ShadowMode[1];

            IsUseRubi = true;

            SelectScreenMode = Src.Model.Config.ScreenMode[0];
            // ResolutionList is sorted by width, so this picks the largest kept size; the
            // constructor returns before this point when the list is empty.
            SelectResolution = ResolutionList[ResolutionList.Count-1];

            IsUseCompatibilityMode = false;
        }

        public void Exit()
        {
            Application.Current.Shutdown();
        }

        private string GetSavePath()
        {
            // Uses the folder of the running assembly, not the working directory, so the file sits
            // beside the executable wherever it is started from.
            var dir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // CreateSubdirectory also succeeds when Config already exists, so each call makes sure
            // the folder is present.
            return dir.CreateSubdirectory("Config") + "\\" + OutputFileName;
        }

        /// <summary>
        /// Copies the current selections into OutputData; list selections are saved as positions,
        /// so a selection not found in its list is written as -1.
        /// </summary>
        public void Save()
        {
            var data = new OutputData();
            
            data.Vsync = IsUseVsync;
            // Aniso is stored inverted: 0 means on.
            data.Aniso = (IsUseAniso ? 0 : 1);
            // Dof is stored directly, with 1 meaning on; Rubi below is inverted like Aniso.
            data.Dof = (IsUseDof ? 1 : 0);
            data.Rubi = (IsUseRubi ? 0 : 1);
            
            data.ScreenMode = Src.Model.Config.ScreenMode.IndexOf(SelectScreenMode);
            data.AntiAlias = Src.Model.Config.AntialiasMode.IndexOf(SelectAntialiasMode);
            data.Shadow = Src.Model.Config.ShadowMode.IndexOf(SelectShadowMode);
            data.Language = Src.Model.Config.LanguageMode.IndexOf(SelectLanguageMode);
            // A position in the sorted list, so on another monitor the same number may map to a
            // different size.
            data.Resolution = ResolutionList.IndexOf(SelectResolution);

            data.Compatibility = IsUseCompatibilityMode;

            var savePath = GetSavePath();

            // With default serializer options, keys keep their declared names and the output is
            // not indented.
            string json = JsonSerializer.Serialize(data);
            File.WriteAllText(savePath, json);
        }

        /// <summary>
        /// Reads the file, first creating it from the current values if it is missing; any read or
        /// parse error is shown, and values set before the error stay changed.
        /// </summary>
        public void Load()
        {
            var savePath = GetSavePath();
            if (!File.Exists(savePath))
            {
                // Writes whatever the view model holds now, which is the defaults when called from
                // the constructor.
                Save();
            }

            try
            {
                string jsonString = File.ReadAllText(savePath);

                // A JSON null literal makes input null, so the next line throws into the catch
                // below.
                var input = JsonSerializer.Deserialize<OutputData>(jsonString);
                IsUseVsync = input.Vsync;
                IsUseAniso = input.Aniso == 0;
                IsUseDof = input.Dof == 1;
                IsUseRubi = input.Rubi == 0;

                // Keeps stored positions in range: with 3 entries, -1 becomes 0 and 7 becomes 2.
                Func<int, int, int, int> clamp = (val, min, max) => { return Math.Min(Math.Max(val, min), max); };

                SelectScreenMode = Src.Model.Config.ScreenMode[clamp(input.ScreenMode, 0, Src.Model.Config.ScreenMode.Count - 1)];
                SelectAntialiasMode = Src.Model.Config.AntialiasMode[clamp(input.AntiAlias, 0, Src.Model.Config.AntialiasMode.Count - 1)];
                SelectShadowMode = Src.Model.Config.ShadowMode[clamp(input.Shadow, 0, Src.Model.Config.ShadowMode.Count - 1)];
                // Language is set after the other selections, so its refresh step re-assigns the
                // values just loaded.
                SelectLanguageMode = Src.Model.Config.LanguageMode[clamp(input.Language, 0, Src.Model.Config.LanguageMode.Count - 1)];

                // If the monitor now offers fewer sizes, a saved position past the end falls back
                // to the last, widest one.
                SelectResolution = ResolutionList[clamp(input.Resolution, 0, ResolutionList.Count - 1)];
                IsUseCompatibilityMode = input.Compatibility;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Presets change only graphics options; screen mode, resolution, language, rubi and
        /// compatibility keep their values.
        /// </summary>
        public void SetDispPreset_Low()
        {
            IsUseVsync = false;
            IsUseAniso = false;
            IsUseDof = false;
            SelectAntialiasMode = Src.Model.Config.AntialiasMode[0];
            SelectShadowMode = Src.Model.Config.ShadowMode[0];
        }

        /// <summary>
        /// Matches the ResetToDefault graphics choices except that IsUseVsync and IsUseAniso are
        /// off.
        /// </summary>
        public void SetDispPreset_Middle()
        {
            IsUseVsync = false;
            IsUseAniso = false;
            IsUseDof = true;
            SelectAntialiasMode = Src.Model.Config.AntialiasMode[1];
            SelectShadowMode = Src.Model.Config.ShadowMode[1];
        }

        /// <summary>
        /// Uses index 2 of both lists, so each list needs at least three entries.
        /// </summary>
        public void SetDispPreset_High()
        {
            IsUseVsync = true;
            IsUseAniso = true;
            IsUseDof = true;
            SelectAntialiasMode = Src.Model.Config.AntialiasMode[2];
            SelectShadowMode = Src.Model.Config.ShadowMode[2];
        }
    }


}
