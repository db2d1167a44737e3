/*
 * Lets the user edit an HDD entry's name, save folder and auto-delete setting, and picks folders
 * through the Windows shell's COM file dialog. The nested COM declarations mirror the native shell
 * interfaces. PickFolder uses them to create the dialog, limit it to file-system folders, show it
 * over the owner window and read back the chosen folder's path. The buttons act on the
 * HddEditDialogModel held in LayoutRoot's DataContext. Browse writes the picked path into it, OK
 * closes with true only when CheckInput passes, and Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Runtime.InteropServices;


namespace TelviRa
{
    /// <summary>
    /// HddEditDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class HddEditDialog : Window
    {
        //----------------------------------------------------------------------
        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellItem
        {
            /// <summary>
            /// For a ComImport interface the runtime calls each method by its slot position in the
            /// native vtable, so these members must stay in the native declaration order; adding,
            /// removing or reordering one sends calls to the wrong native method.
            /// </summary>
            void BindToHandler(
                [In, MarshalAs(UnmanagedType.Interface)] IntPtr pbc,
                [In] ref Guid bhid,
                [In] ref Guid riid,
                out IntPtr ppv);
            void GetParent(
                [MarshalAs(UnmanagedType.Interface)] out IShellItem ppsi);
            /// <summary>
            /// PickFolder calls this with FILESYSPATH to turn the chosen shell item into a path
            /// string; the LPWStr marshaling brings the native wide string back as a .NET string.
            /// </summary>
            void GetDisplayName(
                [In] SIGDN sigdnName,
                [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
            void GetAttributes(
                [In] uint sfgaoMask,
                out uint psfgaoAttribs);
            void Compare(
                [In, MarshalAs(UnmanagedType.Interface)] IShellItem psi,
                [In] uint hint,
                out int piOrder);
        }

        //----------------------------------------------------------------------
        [ComImport, Guid("B63EA76D-1F85-456F-A19C-48159EFA858B"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellItemArray
        {
            /// <summary>
            /// The same vtable-order rule applies here; GetResults and GetSelectedItems hand back
            /// this interface for multi-item selections.
            /// </summary>
            void BindToHandler(
                [In, MarshalAs(UnmanagedType.Interface)] IntPtr pbc,
                [In] ref Guid rbhid,
                [In] ref Guid riid,
                out IntPtr ppvOut);

            void GetPropertyStore(
                [In] int Flags,
                [In] ref Guid riid,
                out IntPtr ppv);

            void GetPropertyDescriptionList(
                [In, MarshalAs(UnmanagedType.Struct)] ref IntPtr keyType,
                [In] ref Guid riid,
                out IntPtr ppv);

            void GetAttributes(
                [In, MarshalAs(UnmanagedType.I4)] IntPtr dwAttribFlags,
                [In] uint sfgaoMask,
                out uint psfgaoAttribs);

            void GetCount(out uint pdwNumItems);

            void GetItemAt(
                [In] uint dwIndex,
                [MarshalAs(UnmanagedType.Interface)] out IShellItem ppsi);

            void EnumItems(
                [MarshalAs(UnmanagedType.Interface)] out IntPtr ppenumShellItems);
        }

        //----------------------------------------------------------------------
        [Flags]
        enum FOS : int
        {
            /// <summary>
            /// Each member is a single bit, so options combine with |; for example FORCEFILESYSTEM
            /// | PICKFOLDERS, as PickFolder passes, is 0x40 | 0x20 = 0x60.
            /// </summary>
            OVERWRITEPROMPT = 0x00000002,   // 指定されたファイル名が存在する場合、ユーザーに確認を促す
            STRICTFILETYPES = 0x00000004,   // 現在の種類のファイルのみを選択
            NOCHANGEDIR = 0x00000008,       // カレントディレクトリを変更しない
            PICKFOLDERS = 0x00000020,       // フォルダを選択
            FORCEFILESYSTEM = 0x00000040,   // システム上のファイルのみを選択できる
            ALLNONSTORAGEITEMS = 0x00000080,// ファイル システム アイテム以外の項目を表示する
            NOVALIDATE = 0x00000100,        // // 無効なフォルダーのパスを解決しない
            ALLOWMULTISELECT = 0x00000200,  // 複数ファイルを選択可
            PATHMUSTEXIST = 0x00000800,     // 実在する格納先パスのみ指定可
            FILEMUSTEXIST = 0x00001000,     // 実在するファイルのみ指定可
            CREATEPROMPT = 0x00002000,         // ユーザーに対し、新規ファイル作成を促す
            SHAREAWARE = 0x00004000,        // 共有違反を許可する
            NOREADONLYRETURN = 0x00008000,  // 読み取り専用ファイルを返さない
            NOTESTFILECREATE = 0x00010000,     // ファイル上書き防止のための書き込みテストを行わない
            HIDEMRUPLACES = 0x00020000,     // MRU リストの格納先を表示しない
            HIDEPINNEDPLACES = 0x00040000,  // 常設フォルダ項目をナビゲーション ウィンドウに表示しない
            NODEREFERENCELINKS = 0x00100000,// ショートカットが指定された場合、参
            FORCESHOWHIDDEN = 0x10000000,   // グレー表示で隠し属性のファイルを表示
            DEFAULTNOMINIMODE = 0x20000000, // 省略表示のコンパクト形式で表示する
            DONTADDTORECENT = 0x02000000,   // 最近使ったアイテム リストに項目を追加しない
        }

        //----------------------------------------------------------------------
        [ComImport, Guid("d57c7288-d4ad-4768-be02-9d969532d960"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        CoClass(typeof(FileOpenDialog))]
        interface IFileOpenDialog
        {
            /// <summary>
            /// COM interop does not carry over base-interface slots for IUnknown interfaces, so the
            /// modal-window member Show and the file-dialog members are flattened here in vtable
            /// order ahead of IFileOpenDialog's own. PreserveSig makes Show return its HRESULT as
            /// an int instead of throwing, which lets PickFolder treat cancel as an ordinary
            /// non-zero result.
            /// </summary>
            [PreserveSig] int Show([In] IntPtr parent);
            void SetFileTypes(
                [In] uint cFileTypes,
                [In, MarshalAs(UnmanagedType.Struct)] ref IntPtr rgFilterSpec);
            void SetFileTypeIndex([In] uint iFileType);
            void GetFileTypeIndex(out uint piFileType);
            void Advise(
                [In, MarshalAs(UnmanagedType.Interface)] IntPtr pfde,
                out uint pdwCookie);
            void Unadvise([In] uint dwCookie);
            /// <summary>
            /// The value passed replaces the dialog's option flags as a whole, so PickFolder passes
            /// its full combination in one call.
            /// </summary>
            void SetOptions([In] FOS fos);
            void GetOptions(out FOS pfos);
            void SetDefaultFolder(
                [In, MarshalAs(UnmanagedType.Interface)] IShellItem psi);
            void SetFolder(
                [In, MarshalAs(UnmanagedType.Interface)] IShellItem psi);
            void GetFolder(
                [MarshalAs(UnmanagedType.Interface)] out IShellItem ppsi);
            void GetCurrentSelection(
                [MarshalAs(UnmanagedType.Interface)] out IShellItem ppsi);
            void SetFileName(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetFileName(
                [MarshalAs(UnmanagedType.LPWStr)] out string pszName);
            void SetTitle(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszTitle);
            void SetOkButtonLabel(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszText);
            void SetFileNameLabel(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszLabel);
            void GetResult(
                [MarshalAs(UnmanagedType.Interface)] out IShellItem ppsi);
            void AddPlace(
                [In, MarshalAs(UnmanagedType.Interface)] IShellItem psi,
                Microsoft.Win32.FileDialogCustomPlace fdcp);
            void SetDefaultExtension(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszDefaultExtension);
            void Close([MarshalAs(UnmanagedType.Error)] int hr);
            void SetClientGuid([In] ref Guid guid);
            void ClearClientData();
            void SetFilter(
                [MarshalAs(UnmanagedType.Interface)] IntPtr pFilter);
            void GetResults(
                [MarshalAs(UnmanagedType.Interface)] out IShellItemArray ppenum);
            void GetSelectedItems(
                [MarshalAs(UnmanagedType.Interface)] out IShellItemArray ppsai);
        }

        // IFileOpenDialog の実装クラス (シェルのファイル選択ダイアログ)
        [ComImport, Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
        class FileOpenDialog
        {
        }

        //----------------------------------------------------------------------
        // 表示名の取得に使用
        // http://msdn.microsoft.com/en-us/library/dd378457(VS.85).aspx
        // SHGDN は欠番があるので uint 型にしている
        enum SIGDN : uint
        {
            // [コンピュータ上で使用できる書式] (%USERPROFILE%\Documents など)
            /// <summary>絶対パスで、パスの書式情報を含む（UI向け）</summary>
            DESKTOPABSOLUTEEDITING = 0x8004c000,
            /// <summary>絶対パスで、パスの書式情報を含む</summary>
            DESKTOPABSOLUTEPARSING = 0x80028000,                

            // [ユーザーが見る書式] (C:\Users\< ユーザー名 >\Documents など)
            /// <summary>ファイルシステムパス</summary>
            FILESYSPATH = 0x80058000,   
            /// <summary>標準の表示</summary>         
            NORMALDISPLAY = 0x00000000, 

            // 【ユーザー名非表示の書式】 (%USERNAME%\Documnets、Documents、ドキュメントなど)
            /// <summary>親フォルダからの相対パスで、パスの書式情報を含む</summary>
            PARENTRELATIVE = 0x80080001,                
            /// <summary>親からの相対パスで、パスの書式情報を含む（UI向け）</summary>
            PARENTRELATIVEEDITING = 0x80031001,         
            /// <summary>親フォルダからの相対パスで、パスの書式情報を含む・アドレスバー用の書式（UI向け）</summary>
            PARENTRELATIVEFORADDRESSBAR = 0x8007c001,   
            /// <summary>親フォルダからの相対パスで、パスの書式情報を含む書式</summary>
            PARENTRELATIVEPARSING = 0x80018001,         

            //----------------------------------------------------------------------
            /// <summary>ファイルシステムのパスを保持するURL</summary>
            URL = 0x80068000,
        }
        //----------------------------------------------------------------------

        public HddEditDialog()
        {
            // Builds the controls declared in XAML, including LayoutRoot; GetViewModel reads
            // LayoutRoot, so it works only after this call.
            InitializeComponent();
        }

        /// View Model を取得
        public HddEditDialogModel GetViewModel()
        {
            // A DataContext of any other type throws InvalidCastException, and a null DataContext
            // yields null. ShowHddEditDialog calls this right after construction to fill the
            // fields before the dialog is shown.
            return (HddEditDialogModel)LayoutRoot.DataContext;
        }

        // 参照
        private void RefButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocks until the shell dialog closes; passing this window as owner makes the shell
            // dialog modal to it.
            string fullPath = PickFolder(this);
            // Cancel or any other failed Show gives null, and the current Path is left unchanged.
            if (fullPath == null)
            {
                return;
            }

            HddEditDialogModel model = this.GetViewModel();
            // The setter raises PropertyChanged for "Path", so a control bound to it shows the
            // picked folder at once.
            model.Path = fullPath;
        }

        // フォルダ選択 (キャンセルなら null)
        internal static string PickFolder(Window owner)
        {
            // Because FileOpenDialog is a ComImport class, new creates the shell's dialog COM
            // object by its class id, and the as-cast queries it for IFileOpenDialog.
            IFileOpenDialog dlg = new FileOpenDialog() as IFileOpenDialog;
            // パスを指定させない + フォルダ選択のみ
            dlg.SetOptions(FOS.FORCEFILESYSTEM | FOS.PICKFOLDERS);
            // Show returns 0 only when the user confirms a folder; cancelling yields a non-zero
            // HRESULT, and any non-zero value is mapped to null here.
            if (dlg.Show(new WindowInteropHelper(owner).Handle) != 0)
            {
                return null;
            }

            IShellItem result;
            // GetResult is read only after Show returned 0; with PICKFOLDERS set, the item is the
            // chosen folder itself.
            dlg.GetResult(out result);
            string fullPath;
            // FILESYSPATH asks for an ordinary path such as C:\Recordings rather than a display
            // name; FORCEFILESYSTEM in the options keeps the choice to items that have such a
            // path.
            result.GetDisplayName(SIGDN.FILESYSPATH, out fullPath);
            return fullPath;
        }

        // OK
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // On failure CheckInput has already shown its message, so the dialog simply stays
            // open.
            if (CheckInput(this.GetViewModel()))
            {
                this.DialogResult = true;
            }
        }

        // 入力チェック (名前と保存フォルダ)
        internal static bool CheckInput(HddEditDialogModel model)
        {
            // Trim turns whitespace-only input into an empty string, so "   " is rejected just
            // like "". Only the trimmed copy is checked, and it is not written back, so the model
            // keeps the text as typed.
            string hddId = model.HddId.Trim();
            if(string.IsNullOrEmpty(hddId)) {
                // The name is checked first, so when both fields are blank only this message
                // appears.
                MessageBox.Show("名前が入力されてません。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // The same whitespace rule applies; the folder's existence is not checked here.
            string path = model.Path.Trim();
            if(string.IsNullOrEmpty(path)) {
                MessageBox.Show("保存フォルダ名が入力されてません。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // On true the caller sets DialogResult, which closes the window and makes ShowDialog
            // return true. The early returns above leave it open so the user can correct the field.
            return true;
        }

        // キャンセル
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false makes ShowDialog return false, so ShowHddEditDialog applies none
            // of the edits.
            this.DialogResult = false;
        }

    }
}
