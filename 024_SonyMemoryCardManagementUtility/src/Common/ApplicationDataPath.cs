/*
 * Works out the folder where the application keeps data shared by all users, and makes sure that
 * folder exists. The root is fixed once in the static constructor. Normally it is the common
 * application-data folder plus the company and application names. In debug mode it is whatever the
 * current directory was when the class was first used. GetPath creates the folder if needed and,
 * outside debug mode, gives the world SID an inheritable full-control rule, putting the DACL in
 * canonical order before and after adding it. SetDebugMode only switches which stored root later
 * calls use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Sony.MemoryCardManagementUtility.Common
{
    /// <summary>
    /// アプリケーションデータ格納用パス取得クラス
    /// アプリケーション起動時は、パスを作成也可認策も行う
    /// </summary>
    public class ApplicationDataPath
    {
        internal const string CorporationName = "Sony Corporation";
        internal const string ApplicationName = "SxSMemoryMediaUtility";
        static private string UsualRootPath;
        static private string DebugRootPath;
        static private bool IsDebug;


        /// <summary>
        /// Reads IsDebug on every call, so a SetDebugMode change applies to the next call without
        /// recomputing either root.
        /// </summary>
        private static string getRootPath()
        {
            if (!IsDebug)
            {
                return UsualRootPath;
            }
            return DebugRootPath;
        }
        static ApplicationDataPath()
        {
            UsualRootPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), CorporationName, ApplicationName);
            // Captured once at type initialization; changing the working directory later does not
            // move the debug root.
            DebugRootPath = System.Environment.CurrentDirectory;
        }

        /// <summary>
        /// ルートディレクトリを作成可能
        /// </summary>
        private static DirectoryInfo createRootDirectory()
        {
            // Returns an existing folder as it is; otherwise Directory.CreateDirectory creates it
            // along with any missing parents, such as the company-name level.
            if (Directory.Exists(ApplicationDataPath.getRootPath()))
            {
                return new DirectoryInfo(ApplicationDataPath.getRootPath());
            }
            else
            {
                return Directory.CreateDirectory(ApplicationDataPath.getRootPath());
            }
            
        }

        /// <summary>
        /// ドメインアカウント + 全ユーザーアカウント取得
        /// </summary>
        /// <returns>ドメインアカウント + 全ユーザーアカウント</returns>
        private static NTAccount getAllUsersDomainAccount()
        {
            // 全ユーザーアカウント取得
            SecurityIdentifier id = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // ドメインアカウント付与
            return id.Translate(typeof(NTAccount)) as NTAccount;
        }

        /// <summary>
        /// フルコントロールのセキュリティを追加する
        /// </summary>
        /// <param name="info">対象とするディレクトリ</param>
        private static void addFullControl(DirectoryInfo info)
        {
            // Reads the current ACL, adds one allow rule for the account from
            // getAllUsersDomainAccount that is inherited by subfolders and files, and writes the
            // ACL back; this runs on every non-debug GetPath call.
            DirectorySecurity ds = info.GetAccessControl();
            
            // アカウントとセキュリティの設定
            FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(
                                                getAllUsersDomainAccount(),
                                                FileSystemRights.FullControl,
                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                PropagationFlags.None,
                                                AccessControlType.Allow
                                            );
            // Puts existing entries in canonical order first, so the new rule is merged into an
            // ordered list.
            CanonicalizeDacl(ds);
            // アクセス権を追加
            ds.AddAccessRule(fileSystemAccessRule);
            // Orders the list again after the addition, so the DACL handed to SetAccessControl is
            // canonical.
            CanonicalizeDacl(ds);

            // 実際に適用
            info.SetAccessControl(ds);
        }
        
        /// <summary>
        /// 標準のパッケージでは関数が用意されていないが
        /// .NET Framework 3.5の標準パッケージにある実装を拝借
        /// </summary>
        /// <param name="objectSecurity"></param>
        private static void CanonicalizeDacl(NativeObjectSecurity objectSecurity)
        {
            // Null input is rejected before any work.
            if(objectSecurity == null) {
                throw new ArgumentNullException("objectSecurity");
            }
            // An already-canonical DACL is left alone, so the repeated calls from addFullControl
            // usually return here.
            if(objectSecurity.AreAccessRulesCanonical)
                return;
            // Works on a raw copy that holds only the access (DACL) section.
            RawSecurityDescriptor rawSecurityDescriptor = new RawSecurityDescriptor (objectSecurity.GetSecurityDescriptorSddlForm (AccessControlSections.Access));
            List<CommonAce>  list1 = new List<CommonAce> ();
            List<CommonAce>  list2 = new List<CommonAce> ();
            List<CommonAce>  list3 = new List<CommonAce> ();
            List<CommonAce>  list4 = new List<CommonAce> ();
            List<CommonAce>  list5 = new List<CommonAce> ();
            // Sorts entries into buckets. Inherited entries go to list3 whatever their type.
            // Explicit entries go to list1 (deny), list2 (object deny), list4 (allow) or list5
            // (object allow).
            AceEnumerator enumerator = rawSecurityDescriptor.DiscretionaryAcl.GetEnumerator();
            while (enumerator.MoveNext()) {
              var ace = (CommonAce) enumerator.Current;
              if ((ace.AceFlags & AceFlags.Inherited) == AceFlags.Inherited) {
                list3.Add(ace);
              } else {
                switch (ace.AceType) {
            case AceType.AccessAllowed:
                  list4.Add (ace);
                  break;
            case AceType.AccessDenied:
                  list1.Add (ace);
                  break;
            case AceType.AccessAllowedObject:
                  list5.Add (ace);
                  break;
            case AceType.AccessDeniedObject:
                  list2.Add (ace);
                  break;
                }
              }
            }
            // Rebuilds the list in the order explicit deny, explicit object deny, explicit allow,
            // explicit object allow, then inherited. For example, [inherited allow, explicit
            // allow, explicit deny] becomes [explicit deny, explicit allow, inherited allow].
            var aceIndex = 0;
            RawAcl newDacl = new RawAcl (rawSecurityDescriptor.DiscretionaryAcl.Revision, 
                              rawSecurityDescriptor.DiscretionaryAcl.Count);
            list1.ForEach (x => {
              newDacl.InsertAce (aceIndex++, x);
            });
            list2.ForEach (x => {
              newDacl.InsertAce (aceIndex++, x);
            });
            list4.ForEach (x => {
              newDacl.InsertAce (aceIndex++, x);
            });
            list5.ForEach (x => {
              newDacl.InsertAce (aceIndex++, x);
            });
            list3.ForEach (x => {
              newDacl.InsertAce (aceIndex++, x);
            });
            // An entry whose type matched none of the four cases went into no bucket. The counts
            // then differ, and the method returns without changing the security object.
            if (aceIndex != rawSecurityDescriptor.DiscretionaryAcl.Count)
              return ;
            rawSecurityDescriptor.DiscretionaryAcl = newDacl;
            // Writes the reordered access section back into the caller's object only; nothing
            // reaches disk until SetAccessControl runs.
            objectSecurity.SetSecurityDescriptorSddlForm (rawSecurityDescriptor.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
        }

        
        /// <summary>
        /// デバッグモードで起動するかどうか
        /// </summary>
        /// <param name="isDebug"></param>
        public static void SetDebugMode(bool isDebug)
        {
            IsDebug = isDebug;
        }


        /// <summary>
        /// 使用者共通データ格納用
        /// 必要に応じてパスが作成される
        /// </summary>
        /// <returns>取得したパス</returns>
        public static string GetPath()
        {
            // Creation comes first because addFullControl reads and writes the ACL of the
            // DirectoryInfo returned here.
            DirectoryInfo info = createRootDirectory();
            if (!IsDebug)
            {
                // Debug mode skips the permission change, so a working-directory root keeps its
                // own ACL.
                addFullControl(info);
            }
            return ApplicationDataPath.getRootPath();
        }
    }
}
