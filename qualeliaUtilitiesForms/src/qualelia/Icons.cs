/*
 * Returns system tray icon images by name: every accessor hands a fixed string literal, a pixel
 * size and a MiraToScalingModes value to AssemblyStreamHelper.GetSystemTrayImage and returns that
 * call's Image unchanged. Most names get three overloads: an int size defaulting to 16, an int
 * size plus an explicit scaling mode, and a MiraToStandardResolutions whose numeric value becomes
 * the size. The first name here has only the enum form. In each group the enum overload alone
 * carries IconFileNameIdentifier, with the same literal it passes. No fields are kept, so calls
 * need no order and do not affect one another.
 */
namespace qualelia
{
    public static partial class Icons
    {
        public static partial class SystemTray
        {
            public static partial class Images
            {

                #region GetADATIcon

                /// <summary>
                /// Here this name has only the enum-taking form. An int reaches it only through an
                /// explicit cast, or as the constant 0, which C# converts implicitly to any enum
                /// type. The attribute argument equals the literal in the body, and both have to
                /// change together.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_green")]
                public static System.Drawing.Image QualeliaDataAnalysisToolGreen(MiraToStandardResolutions standardResolution)
                {
                    // Traced: a member whose numeric value is 24 becomes the call
                    // GetSystemTrayImage("qualelia_data_analysis_tool_green", 24,
                    // NearestAvailableSize). The mode is fixed in this form, and the Image that
                    // comes back is returned with no null check made here.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_green", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATIcon

                #region GetADATGreenBorder1pxIcon

                /// <summary>
                /// Calling with no argument asks for 16 pixels with NearestAvailableSize. A literal
                /// 0 also binds here rather than to the MiraToStandardResolutions overload,
                /// because int to int is an identity conversion and beats the constant-zero
                /// conversion to an enum. The size is passed on without a range check, so zero or
                /// negative values reach GetSystemTrayImage as given.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGreenBorder1px(int size = 16)
                {
                    // A one-argument call such as QualeliaDataAnalysisToolGreenBorder1px(24) also
                    // lands here and not on the next overload. This one needs no default filled
                    // in, while the next would need its scalingMode default, and C# prefers the
                    // candidate that substitutes no defaults.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_green_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Reached only when the call writes a scaling mode, as in
                /// QualeliaDataAnalysisToolGreenBorder1px(24, mode). A call that names only
                /// scalingMode and gives no size does not compile, because size has no default in
                /// this signature and no other overload has a scalingMode parameter.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGreenBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    // The scaling mode is forwarded unchanged. That includes an integer cast to
                    // MiraToScalingModes that names no declared member, since C# enums accept
                    // any value of their underlying type.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_green_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Of the three overloads named QualeliaDataAnalysisToolGreenBorder1px, only this
                /// one has the attribute, and its argument matches the literal used by all three. A
                /// MiraToStandardResolutions variable binds here, since an enum has no implicit
                /// conversion to int and so cannot reach the int overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_green_border_1px")]
                public static System.Drawing.Image QualeliaDataAnalysisToolGreenBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // The enum's numeric value is passed straight through as the pixel size. Each
                    // MiraToStandardResolutions member therefore has to be declared with its
                    // size in pixels as its value. A member valued 32 requests a 32-pixel image,
                    // and a member given any other kind of value would be read as that many
                    // pixels.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_green_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATGreenBorder1pxIcon

                #region GetADATGreyIcon

                /// <summary>
                /// Grey counterpart of the group above, with the same defaults and binding.
                /// Example: QualeliaDataAnalysisToolGrey() fills size with 16 and so requests the
                /// grey image at 16 pixels with NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGrey(int size = 16)
                {
                    // The size goes to GetSystemTrayImage exactly as received. For
                    // QualeliaDataAnalysisToolGrey(20) that is 20, with the mode pinned to
                    // NearestAvailableSize because this form has no mode parameter.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Selected when the call writes both arguments. For example,
                /// QualeliaDataAnalysisToolGrey(48, mode) forwards 48 and that mode for the grey
                /// literal.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGrey(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    // Nothing is checked or adjusted here, so the values reach GetSystemTrayImage
                    // in the order name, size, mode.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey", size, scalingMode);
                }

                /// <summary>
                /// The attribute names the grey literal again. Because the attribute argument and
                /// the call literal are separate strings, a rename in one place still compiles and
                /// leaves them disagreeing, so keep them identical.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_grey")]
                public static System.Drawing.Image QualeliaDataAnalysisToolGrey(MiraToStandardResolutions standardResolution)
                {
                    // default(MiraToStandardResolutions) is numerically 0 whether or not the enum
                    // declares a member for 0. An uninitialized variable of that type passed here
                    // therefore asks GetSystemTrayImage for size 0.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATGreyIcon

                #region GetADATGreyBorder1pxIcon

                /// <summary>
                /// Bordered grey variant: the literal is the grey name with _border_1px appended.
                /// QualeliaDataAnalysisToolGreyBorder1px() sends that literal with 16 and
                /// NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGreyBorder1px(int size = 16)
                {
                    // Only this overload has a default for size, so it is the single candidate for
                    // a call with no arguments.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Chosen only for two-argument calls. Both values are passed on together with the
                /// bordered grey literal.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolGreyBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute string and the body literal both end in _border_1px. Dropping the
                /// suffix in either would point it at the unbordered grey name instead.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_grey_border_1px")]
                public static System.Drawing.Image QualeliaDataAnalysisToolGreyBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 16 produces the same call as
                    // QualeliaDataAnalysisToolGreyBorder1px() with no argument: the same literal,
                    // 16 pixels and NearestAvailableSize.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_grey_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATGreyBorder1pxIcon

                #region GetADATInvertedIcon

                /// <summary>
                /// The inverted family repeats the layout. Each group spells its literal four
                /// times, once in each of three calls and once in the attribute, so adding or
                /// renaming an icon means editing all four.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolInverted(int size = 16)
                {
                    // No validation or fallback happens here: QualeliaDataAnalysisToolInverted(32)
                    // is forwarded as size 32 with NearestAvailableSize. Any handling of an
                    // unknown name or size is left to GetSystemTrayImage.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Explicit-mode form: the caller's MiraToScalingModes replaces the
                /// NearestAvailableSize that the other two forms hard-code.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolInverted(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted", size, scalingMode);
                }

                /// <summary>
                /// Named arguments pick overloads by parameter name.
                /// QualeliaDataAnalysisToolInverted(standardResolution: r) can bind only here,
                /// while size: n binds to the single-parameter int form.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_inverted")]
                public static System.Drawing.Image QualeliaDataAnalysisToolInverted(MiraToStandardResolutions standardResolution)
                {
                    // The cast reads the enum's numeric value directly; no lookup maps members to
                    // sizes in between.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATInvertedIcon

                #region GetADATInvertedBorder1pxIcon

                /// <summary>
                /// Bordered inverted variant, with literal
                /// qualelia_data_analysis_tool_inverted_border_1px.
                /// QualeliaDataAnalysisToolInvertedBorder1px() therefore requests that name at 16
                /// pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolInvertedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Two-argument call path: QualeliaDataAnalysisToolInvertedBorder1px(64, mode)
                /// forwards 64 and mode unchanged.
                /// </summary>
                public static System.Drawing.Image QualeliaDataAnalysisToolInvertedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute and the literal both name the bordered inverted icon. Keep them
                /// identical to the strings in the two int overloads above.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_data_analysis_tool_inverted_border_1px")]
                public static System.Drawing.Image QualeliaDataAnalysisToolInvertedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // With a member valued 48, the call becomes GetSystemTrayImage with the
                    // bordered inverted literal, 48 and NearestAvailableSize.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_analysis_tool_inverted_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetADATInvertedBorder1pxIcon

                #region GetDatCoordinatorIcon

                /// <summary>
                /// From here the names carry the qualelia_datcoordinator prefix followed by an
                /// optional state suffix. The method name mirrors the literal in Pascal case, for
                /// example qualelia_datcoordinator_server_stop becomes
                /// QualeliaDatcoordinatorServerStop.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinator(int size = 16)
                {
                    // No-argument call for the base name: QualeliaDatcoordinator() sends
                    // qualelia_datcoordinator with 16 and NearestAvailableSize. A single int such
                    // as 40 also comes here rather than to the next overload.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Only a call that writes a scaling mode reaches this form, which then forwards
                /// size and mode as given.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinator(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", size, scalingMode);
                }

                /// <summary>
                /// The attribute argument is the bare qualelia_datcoordinator prefix with no state
                /// suffix, matching the body literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator")]
                public static System.Drawing.Image QualeliaDatcoordinator(MiraToStandardResolutions standardResolution)
                {
                    // Passing a MiraToStandardResolutions here offers no choice of scaling mode.
                    // When another mode is needed, cast the value to int and use the two-argument
                    // overload.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorIcon

                #region GetDatCoordinatorBorder1pxIcon

                /// <summary>
                /// Bordered base icon: the literal is qualelia_datcoordinator_border_1px, so
                /// QualeliaDatcoordinatorBorder1px(24) asks for that name at 24 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Mode-carrying form for the bordered base icon. Nothing here clamps or rounds the
                /// size before passing it on.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute string equal to the literal in all three
                /// QualeliaDatcoordinatorBorder1px overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorBorder1pxIcon

                #region GetDatCoordinatorDeinstallerIcon

                /// <summary>
                /// Deinstaller state: the _deinstaller suffix follows the prefix directly.
                /// QualeliaDatcoordinatorDeinstaller() therefore requests
                /// qualelia_datcoordinator_deinstaller at 16 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Passes the caller's size and mode for the deinstaller name unchanged.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", size, scalingMode);
                }

                /// <summary>
                /// Marks the deinstaller enum overload; the attribute string repeats the body
                /// literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_deinstaller")]
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 32 yields the deinstaller name, 32 and NearestAvailableSize.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorDeinstallerIcon

                #region GetDatCoordinatorDeinstallerBorder1pxIcon

                /// <summary>
                /// Bordered deinstaller: _border_1px is appended after _deinstaller, giving
                /// qualelia_datcoordinator_deinstaller_border_1px at 16 pixels by default.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the bordered deinstaller. Its argument and the literal below must
                /// stay the same string.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_deinstaller_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorDeinstallerBorder1pxIcon

                #region GetDatCoordinatorDisconnectedIcon

                /// <summary>
                /// Disconnected state: QualeliaDatcoordinatorDisconnected() requests
                /// qualelia_datcoordinator_disconnected at 16 pixels with NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The caller's chosen mode for the disconnected image is forwarded together with
                /// the size as given.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", size, scalingMode);
                }

                /// <summary>
                /// Enum overload for the disconnected name, and the only one of its three overloads
                /// that has the attribute.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_disconnected")]
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorDisconnectedIcon

                #region GetDatCoordinatorDisconnectedBorder1pxIcon

                /// <summary>
                /// Bordered disconnected variant: qualelia_datcoordinator_disconnected_border_1px
                /// at the default 16 pixels when called without arguments.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute and the body literal both read
                /// qualelia_datcoordinator_disconnected_border_1px.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorDisconnectedBorder1pxIcon

                #region GetDatCoordinatorServerIcon

                /// <summary>
                /// The server names put _server between the prefix and any state.
                /// QualeliaDatcoordinatorServer() sends qualelia_datcoordinator_server, 16 and
                /// NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServer(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServer(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the plain server name, matching the literal passed by all three
                /// server overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server")]
                public static System.Drawing.Image QualeliaDatcoordinatorServer(MiraToStandardResolutions standardResolution)
                {
                    // With a member valued 20, the call becomes
                    // GetSystemTrayImage("qualelia_datcoordinator_server", 20,
                    // NearestAvailableSize).
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerIcon

                #region GetDatCoordinatorServerDisconnectedIcon

                /// <summary>
                /// Server plus disconnected state: the literal chains both segments as
                /// qualelia_datcoordinator_server_disconnected, and the no-argument call uses 16
                /// pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the server disconnected enum overload, repeating its literal
                /// exactly.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_disconnected")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerDisconnectedIcon

                #region GetDatCoordinatorServerDisconnectedBorder1pxIcon

                /// <summary>
                /// Bordered server disconnected icon; the border suffix comes last, after both
                /// _server and _disconnected.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute's string identical to the three bordered server disconnected
                /// literals.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerDisconnectedBorder1pxIcon

                #region GetDatCoordinatorServerStartIcon

                /// <summary>
                /// Server start state: QualeliaDatcoordinatorServerStart(32) requests
                /// qualelia_datcoordinator_server_start at 32 pixels with NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the server start enum overload. Its string and the one passed
                /// below must change together.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_start")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerStartIcon

                #region GetDatCoordinatorServerStartBorder1pxIcon

                /// <summary>
                /// Bordered server start icon, using the literal
                /// qualelia_datcoordinator_server_start_border_1px and 16 pixels when no size is
                /// given.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute repeats the bordered server start literal used by the two int
                /// overloads above.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_start_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerStartBorder1pxIcon

                #region GetDatCoordinatorServerStopIcon

                /// <summary>
                /// Server stop state: QualeliaDatcoordinatorServerStop() requests
                /// qualelia_datcoordinator_server_stop at 16 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the server stop enum overload, equal to its body literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_stop")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 24 gives
                    // GetSystemTrayImage("qualelia_datcoordinator_server_stop", 24,
                    // NearestAvailableSize).
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerStopIcon

                #region GetDatCoordinatorServerStopBorder1pxIcon

                /// <summary>
                /// Bordered server stop icon; QualeliaDatcoordinatorServerStopBorder1px(40) asks
                /// for it at 40 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute equal to the bordered server stop literal in all three
                /// overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_stop_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorServerStopBorder1pxIcon

                #region GetDatCoordinatorStartIcon

                /// <summary>
                /// Start state without the server segment. qualelia_datcoordinator_start is a
                /// different literal from qualelia_datcoordinator_server_start, so the two method
                /// names are not interchangeable.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the start enum overload; its argument lacks _server, like the body
                /// literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_start")]
                public static System.Drawing.Image QualeliaDatcoordinatorStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorStartIcon

                #region GetDatCoordinatorStartBorder1pxIcon

                /// <summary>
                /// Bordered start icon, qualelia_datcoordinator_start_border_1px, requested at 16
                /// pixels when called without arguments.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute repeats the bordered start literal; a mismatch would compile
                /// unnoticed.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_start_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorStartBorder1pxIcon

                #region GetDatCoordinatorStopIcon

                /// <summary>
                /// Stop state without the server segment; QualeliaDatcoordinatorServerStop differs
                /// only by adding _server to the literal.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the stop enum overload, matching the literal
                /// qualelia_datcoordinator_stop.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_stop")]
                public static System.Drawing.Image QualeliaDatcoordinatorStop(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorStopIcon

                #region GetDatCoordinatorStopBorder1pxIcon

                /// <summary>
                /// Bordered stop icon: QualeliaDatcoordinatorStopBorder1px() sends
                /// qualelia_datcoordinator_stop_border_1px, 16 and NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute string identical to the bordered stop literal used by all
                /// three overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_datcoordinator_stop_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 32 becomes the bordered stop literal, 32 and
                    // NearestAvailableSize.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDatCoordinatorStopBorder1pxIcon

                #region GetDavisIcon

                /// <summary>
                /// The qualelia_davis family repeats the datcoordinator state suffixes without a
                /// server segment. The rules for literals, attribute and overload binding are the
                /// same as above.
                /// </summary>
                public static System.Drawing.Image QualeliaDavis(int size = 16)
                {
                    // QualeliaDavis() requests qualelia_davis at 16 pixels with
                    // NearestAvailableSize; a single int argument also binds to this overload.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Two-argument form for the base davis name, forwarding the written size and mode.
                /// </summary>
                public static System.Drawing.Image QualeliaDavis(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the base davis enum overload, repeating the bare qualelia_davis
                /// literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis")]
                public static System.Drawing.Image QualeliaDavis(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisIcon

                #region GetDavisBorder1pxIcon

                /// <summary>
                /// Bordered base davis icon: QualeliaDavisBorder1px(24) asks for
                /// qualelia_davis_border_1px at 24 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute equal to the bordered davis literal in the three overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_border_1px")]
                public static System.Drawing.Image QualeliaDavisBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisBorder1pxIcon

                #region GetDavisDeinstallerIcon

                /// <summary>
                /// The resource name is qualelia_davis_deinstaller. The bordered twin below adds
                /// _border_1px after the state, not before it.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDeinstaller(int size = 16)
                {
                    // QualeliaDavisDeinstaller(24) forwards the deinstaller literal and 24 with
                    // the fixed NearestAvailableSize mode.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDeinstaller(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the davis deinstaller enum overload, matching its literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_deinstaller")]
                public static System.Drawing.Image QualeliaDavisDeinstaller(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisDeinstallerIcon

                #region GetDavisDeinstallerBorder1pxIcon

                /// <summary>
                /// Bordered davis deinstaller, requested at 16 pixels when no size is given.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute string equals the bordered davis deinstaller literal passed below.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_deinstaller_border_1px")]
                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisDeinstallerBorder1pxIcon

                #region GetDavisDisconnectedIcon

                /// <summary>
                /// Disconnected davis state: QualeliaDavisDisconnected() sends
                /// qualelia_davis_disconnected, 16 and NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the davis disconnected enum overload, with the same string as its
                /// call.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_disconnected")]
                public static System.Drawing.Image QualeliaDavisDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisDisconnectedIcon

                #region GetDavisDisconnectedBorder1pxIcon

                /// <summary>
                /// Bordered davis disconnected icon; a single int such as 20 binds here and is
                /// forwarded as size 20.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute identical to the bordered davis disconnected literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisDisconnectedBorder1pxIcon

                #region GetDavisStartIcon

                /// <summary>
                /// Start state for davis: QualeliaDavisStart(32) requests qualelia_davis_start at
                /// 32 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the davis start enum overload, equal to its body literal.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_start")]
                public static System.Drawing.Image QualeliaDavisStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisStartIcon

                #region GetDavisStartBorder1pxIcon

                /// <summary>
                /// Bordered davis start icon, qualelia_davis_start_border_1px, at 16 pixels by
                /// default.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute repeats the bordered davis start literal for the enum overload.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_start_border_1px")]
                public static System.Drawing.Image QualeliaDavisStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisStartBorder1pxIcon

                #region GetDavisStopIcon

                /// <summary>
                /// Stop state for davis: QualeliaDavisStop() sends qualelia_davis_stop, 16 and
                /// NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the davis stop enum overload, matching qualelia_davis_stop.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_stop")]
                public static System.Drawing.Image QualeliaDavisStop(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisStopIcon

                #region GetDavisStopBorder1pxIcon

                /// <summary>
                /// Bordered davis stop icon; QualeliaDavisStopBorder1px(48) asks for it at 48
                /// pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Keep this attribute equal to the bordered davis stop literal in all three
                /// overloads.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_davis_stop_border_1px")]
                public static System.Drawing.Image QualeliaDavisStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 16 produces the same request as QualeliaDavisStopBorder1px()
                    // with no arguments.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDavisStopBorder1pxIcon

                #region GetDongleViewerIcon

                /// <summary>
                /// The dongleviewer literal is a single word after the qualelia_ prefix, with
                /// neither a state suffix nor _border_1px. QualeliaDongleviewer() requests it at 16
                /// pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDongleviewer(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Explicit-mode form for dongleviewer; a call like QualeliaDongleviewer(32, mode)
                /// forwards 32 and mode as written.
                /// </summary>
                public static System.Drawing.Image QualeliaDongleviewer(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", size, scalingMode);
                }

                /// <summary>
                /// Attribute for the dongleviewer enum overload, whose argument equals the literal
                /// the three overloads pass.
                /// </summary>
                [qualelia.Attributes.IconFileNameIdentifier("qualelia_dongleviewer")]
                public static System.Drawing.Image QualeliaDongleviewer(MiraToStandardResolutions standardResolution)
                {
                    // A member valued 24 becomes GetSystemTrayImage("qualelia_dongleviewer", 24,
                    // NearestAvailableSize), and the Image it returns goes straight back to the
                    // caller.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                #endregion GetDongleViewerIcon

            }
        }
    }
}
