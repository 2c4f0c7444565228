/*
 * Lets the user pick a folder path in a Docabi bucket from a tree that is filled lazily from
 * ConfigSettingService listings. On load, RefreshTreeView makes one root node for each
 * single-segment top-level prefix, each with a placeholder child so it can be expanded. When the
 * incoming folder lies below a root, it lists that root and inserts entries through the SetNode
 * overloads, then selects the incoming path. Later expands fill a node's children once, tracked by
 * the NodeElement in each node's Tag. Keys use '/' while TreeNode.FullPath uses '\', so paths are
 * converted both ways, and nodesDictionary maps full paths to nodes.
 */
namespace Calnonor.ConfigSetings.Forms
{
	using Calnonor.Domain.Models.Docab;
	using Calnonor.Domain.Models.Settings;
	using Calnonor.Domain.Service;
	using Calnonor.Utilities.Common;
	using Calnonor.Validation;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// TreeViewフォーム
	/// </summary>
	/// <seealso cref="System.Windows.Forms.Form" />
	public class TreeViewFrm : Form
	{
		#region フィールド

		/// <summary>
		/// Docabiコンテンツ要素のデータ分割文字
		/// </summary>
		private const char ContentsDataSplit = '/';

		/// <summary>
		/// NodeFullPathの分割文字
		/// </summary>
		private const string NodeFullPathSplit = "\\";

		/// <summary>
		/// Docab設定
		/// </summary>
		private SettingItemAbstract setting;

		/// <summary>
		/// Docabiバケット
		/// </summary>
		private DocabGetBucketResult bucket;

		/// <summary>
		/// コンポーネント
		/// </summary>
		private IContainer components;

		/// <summary>
		/// TreeViewコントロール
		/// </summary>
		private TreeView tvDocabi;

		/// <summary>
		/// キャンセルボタン
		/// </summary>
		private Button btnCancel;

		/// <summary>
		/// OKボタン
		/// </summary>
		private Button btnOK;

		/// <summary>
		/// ラベル1（説明）
		/// </summary>
		private Label label1;

		/// <summary>
		/// テキストボックス（フォルダーパス）
		/// </summary>
		private TextBox txtSelectedFolder;

		/// <summary>
		/// ラベル2（説明）
		/// </summary>
		private Label label2;

		/// <summary>
		/// ツリーノードディクショナリー
		/// </summary>
		private Dictionary<string, TreeNode> nodesDictionary = new Dictionary<string, TreeNode>();

		#endregion フィールド

		#region コンストラクタ

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeViewFrm"/> class.
		/// </summary>
		/// <param name="bucket">Docabiバケット</param>
		/// <param name="setting">Docab設定</param>
		/// <param name="selectedFolder">フォルダーパス</param>
		public TreeViewFrm(DocabGetBucketResult bucket, SettingItemAbstract setting, string selectedFolder)
		{
			// Creates the controls and wires their events; the tree itself is filled only later,
			// by the Load handler.
			this.InitializeComponent();

			this.bucket = bucket;
			this.setting = setting;
			// Makes the path end with '/', the form used by keys: "A/B" becomes "A/B/", "A/B/" is
			// kept, and an empty or whitespace path becomes null.
			this.SelectedFolder = (selectedFolder.EndsWith(ContentsDataSplit.ToString()) ? selectedFolder : string.IsNullOrWhiteSpace(selectedFolder) ? null : selectedFolder + ContentsDataSplit.ToString());
		}

		#endregion コンストラクタ

		#region プロパティ

		/// <summary>
		/// 選択フォルダーを取得または設定します。
		/// </summary>
		/// <value>
		/// 選択フォルダー：生成時に指定したフォルダーパス、もしくは画面から手動変更したフォルダーパスが、取得出来ます。
		/// </value>
		public string SelectedFolder
		{
			get;
			private set;
		}

		#endregion プロパティ

		#region イベント制御

		/// <summary>
		/// TreeViewフォームロード時
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void TreeViewFrm_Load(object sender, EventArgs e)
		{
			this.RefreshTreeView();
		}

		/// <summary>
		/// TreeViewノードを更新
		/// </summary>
		private void RefreshTreeView()
		{
			// Docabフォルダー取得サービスを作成
			var service = new ConfigSettingService(this.setting);

			// 最上位階層のフォルダーの一覧情報を取得する。
			var listTopResult = service.GetOnlyHierarchyDocabListResult(this.bucket, null);

			// バケット不正チェック
			if (!listTopResult.IsSuccess || listTopResult.ListCommonPrefixResult.CommonPrefixList.Count == 0)
			{
				// A failed listing or a bucket with no top-level prefixes ends the dialog;
				// ErrorData can be null when the listing succeeded but was empty, hence the
				// null-conditional.
				SystemMessageBox.ShowDialogError(listTopResult.ErrorData?.ErrorMessage);
				this.Close();
				return;
			}

			// 最上位フォルダー情報リスト
			var topsList = new List<CommonPrefix>();

			// 最上位フォルダー情報で回す
			foreach (CommonPrefix item in listTopResult.ListCommonPrefixResult.CommonPrefixList.Values)
			{
				topsList.Add(item);
			}

			// ノードルートを空にする。
			this.tvDocabi.Nodes.Clear();

			// ノードリストを空にする。
			this.nodesDictionary.Clear();

			// 最上位フォルダー情報で回す
			foreach (var item in topsList)
			{
				// キーを分割する。
				var keySplitList = item.Key.Split(ContentsDataSplit).ToList();
				// Dropping empty segments makes "A/" count as one segment, so only single-level
				// prefixes become root nodes.
				keySplitList.RemoveAll(e => { return string.IsNullOrEmpty(e); });

				// 1階層の場合
				if (keySplitList.Count == 1)
				{
					// ノードを作る。
					var node = new TreeNode(item.Key.Replace(ContentsDataSplit.ToString(), string.Empty));
					// Root folder: top, not yet loaded and carrying a placeholder, so its first
					// expand fetches its direct children.
					node.Tag = new NodeElement(true, false, false, true);

					// ダミーノードを作る。
					var dummy = new TreeNode();
					// The placeholder only makes the expand glyph appear; it is removed before
					// real children are added.
					dummy.Tag = new NodeElement(false, false, true, false);

					node.Nodes.Add(dummy);

					this.tvDocabi.Nodes.Add(node);

					// フルパスをキーに、ノードをディクショナリーに追加する。
					this.nodesDictionary.Add(node.FullPath, node);
				}
			}

			// 検索元
			string searchTarget = null;

			// 最上位のフラグ
			var isTop = false;

			// 指定したフォルダーパスが空白じゃない場合
			if (!string.IsNullOrWhiteSpace(this.SelectedFolder))
			{
				// フォルダーパスを分割する。
				var selectedFolderNames = (this.SelectedFolder.EndsWith(ContentsDataSplit.ToString()) ? this.SelectedFolder.Substring(0, this.SelectedFolder.Length - 1) : this.SelectedFolder).Split(ContentsDataSplit);

				// 指定したフォルダーが1階層なら最上位
				if (selectedFolderNames.Length == 1)
				{
					// 最上フラグをたてる。
					isTop = true;
				}

				// 指定したフォルダーの0番目を取得する。
				searchTarget = selectedFolderNames.FirstOrDefault();
			}

			// 検索元有
			if (!string.IsNullOrEmpty(searchTarget))
			{
				// 設定完了
				var isCompensated = true;
				// The path checked depends on direction: the destination path for uploads,
				// otherwise the source path.
				var basicItem = setting.BasicItem.As<ConfigBasicSettingItem>();
				var target = basicItem.IsUplodad ? basicItem.DestinationPath : basicItem.SourcePath;
				if (!string.IsNullOrWhiteSpace(target))
				{
					// The validator takes the bucket by ref, so this.bucket may be replaced before
					// the listings below use it.
					var message = ExistsDocabiFolderValiator.Validate(setting, target, ref this.bucket);
					if (!string.IsNullOrEmpty(message))
					{
						SystemMessageBox.ShowDialogError(message);
						// After a failed check no child listing is done, but the tree is still
						// sorted and selecting the incoming path is still attempted.
						isCompensated = false;
					}
				}

				if (isCompensated)
				{
					// 最上ではない場合
					if (!isTop)
					{
						// 最上位フォルダー配下のフォルダー一覧情報を取得する。
						var docabi = service.GetDocabListResult(this.bucket, searchTarget + ContentsDataSplit.ToString());

						// 最上位ノードのダミーを取り除く。
						var topNode = this.nodesDictionary[searchTarget];
						var topElem = topNode.Tag.As<NodeElement>();
						// Nodes[0] is the placeholder while HasDummy is set, because it is the
						// first child added. IsEnable stays false here, so a later expand of this
						// root lists its prefixes again and SetNode skips those already present.
						if (topElem.HasDummy)
						{
							this.tvDocabi.Nodes.Remove(topNode.Nodes[0]);
							topElem.HasDummy = false;
						}

						if (docabi != null)
						{
							if (!docabi.IsSuccess)
							{
								SystemMessageBox.ShowDialogError(docabi.ErrorData.ErrorMessage);
								// Returning here skips sorting and selecting the incoming path.
								return;
							}

							// 指定したフォルダーを含む一覧情報を取得する。
							var targetResult = this.GetTargetListResult(docabi, searchTarget, this.SelectedFolder);

							// Null means the path was found on no page or a continuation request
							// gave null; the tree keeps only the root nodes, unsorted.
							if (targetResult == null)
							{
								return;
							}

							if (!targetResult.IsSuccess)
							{
								SystemMessageBox.ShowDialogError(targetResult.ErrorData.ErrorMessage);
								return;
							}

							// フォルダー情報リストで回す
							foreach (ContentsData contentsData in targetResult.ListBucketResult.ContentsDataList.Values)
							{
								// キーを分割する。
								var keySplitList = contentsData.Key.Split(ContentsDataSplit).ToList();
								keySplitList.RemoveAll(t => { return string.IsNullOrEmpty(t); });

								// フォルダーの場合
								if (contentsData.IsFolder())
								{
									// Only entries on the page returned by GetTargetListResult are
									// inserted here.
									this.SetNode(contentsData, this.tvDocabi.Nodes);
								}

								// 2階層以上のキャビネットの場合
								if (contentsData.IsCabinet() && 1 < keySplitList.Count)
								{
									// A single-segment cabinet key would sit at root level, where
									// nodes come only from the prefix listing, so only deeper
									// cabinets are inserted.
									this.SetNode(contentsData, this.tvDocabi.Nodes);
								}
							}
						}
					}
				}
			}

			// ノードを並び替える。
			this.tvDocabi.Sort();

			// 指定したFullPath文
			var targetFullPath = string.IsNullOrEmpty(this.SelectedFolder) ? null : this.SelectedFolder.Substring(0, this.SelectedFolder.Length - 1).Replace(ContentsDataSplit.ToString(), NodeFullPathSplit);

			// With SelectedFolder "A/B/" the lookup key is "A\B", the FullPath form; if that
			// folder was never inserted, nothing is selected.
			if (!string.IsNullOrEmpty(targetFullPath) && this.nodesDictionary.ContainsKey(targetFullPath))
			{
				var node = this.nodesDictionary[targetFullPath];

				// 無限ループ回避のため、イベントを無効にする。
				this.tvDocabi.BeforeExpand -= this.TvDocabi_BeforeExpand;
				// Setting SelectedNode also raises AfterSelect, which fills the text box and so
				// enables OK through TextChanged.
				this.tvDocabi.SelectedNode = node;
				this.tvDocabi.BeforeExpand += this.TvDocabi_BeforeExpand;
			}
		}

		/// <summary>
		/// 指定したパスを含む一覧情報を取得する。
		/// </summary>
		/// <param name="target">一覧情報</param>
		/// <param name="prefix">プレフィックス</param>
		/// <param name="path">ターゲットパス</param>
		/// <returns>指定したパスを含む一覧情報</returns>
		private DocabGetBucketListResult GetTargetListResult(DocabGetBucketListResult target, string prefix, string path)
		{
			// Returns the first listing page holding an entry whose key equals path exactly; path
			// keeps its trailing '/', as normalized in the constructor.
			var matchedContents = new List<ContentsData>();
			foreach (ContentsData contentsData in target.ListBucketResult.ContentsDataList.Values)
			{
				if (contentsData.Key == path)
				{
					matchedContents.Add(contentsData);
				}
			}

			if (matchedContents.Count == 0)
			{
				// 一覧が途中で切れている場合は、続きを取得して検索する。
				if (target.ListBucketResult.IsTrancate)
				{
					// Requests the next part of the listing for the same prefix, based on the
					// current truncated result.
					var newTarget = new ConfigSettingService(this.setting).GetDocabTargetListResult(target.ListBucketResult, prefix);

					if (newTarget == null)
					{
						return null;
					}

					if (!newTarget.IsSuccess)
					{
						SystemMessageBox.ShowDialogError(newTarget.ErrorData.ErrorMessage);
						return null;
					}

					// The recursion goes page by page until a match, a page that is not truncated,
					// or an error; each level returns null unless a deeper one matched.
					var matchedResult = this.GetTargetListResult(newTarget, prefix, path);

					if (matchedResult != null)
					{
						return matchedResult;
					}
				}
			}
			else
			{
				// The whole page is returned, not just the matches; matchedContents is only tested
				// for being empty.
				return target;
			}

			return null;
		}

		/// <summary>
		/// フォルダー情報のノードがある場合は設定する。
		/// </summary>
		/// <param name="contentsData">コンテンツデータ</param>
		/// <param name="nodes">ノード</param>
		/// <returns>
		/// <c>true</c> フォルダー情報のノードがある場合：<c>true</c>
		/// </returns>
		private bool SetNode(ContentsData contentsData, TreeNodeCollection nodes)
		{
			// Places contentsData under the deepest existing node whose path is a prefix of its
			// key and returns true; true is also returned when a node with exactly that path
			// exists, and false when no non-placeholder node in nodes matches.
			var ret = false;

			foreach (var objectNode in nodes)
			{
				var node = objectNode.As<TreeNode>();
				var elem = node.Tag.As<NodeElement>();

				if (!elem.IsDummy)
				{
					// Both sides become UTF-8 byte values written as decimals and joined, so the
					// prefix test runs on digit strings: key "A/B/" gives "65476647", node path
					// "A/" gives "6547", and the first starts with the second.
					var key = string.Join(string.Empty, Encoding.UTF8.GetBytes(contentsData.Key));
					// The node path gets a trailing separator first, so node "A" matches "A/..."
					// keys but not "AB/...".
					var fullPath = string.Join(string.Empty, Encoding.UTF8.GetBytes((node.FullPath + NodeFullPathSplit).Replace(NodeFullPathSplit, ContentsDataSplit.ToString())));

					// 前方一致の場合
					if (key.StartsWith(fullPath))
					{
						// 自分の場合はなにもしない。
						if (key == fullPath)
						{
							// No break here: the remaining siblings are still scanned and the
							// result stays true.
							ret = true;
						}
						else
						{
							// ファイル階層の深さにおいて、FullPathと差分の文字列を取り出しノードを作成する。
							var newNodeName = contentsData.Key.Substring(node.FullPath.Replace(NodeFullPathSplit, ContentsDataSplit.ToString()).Length).Replace(ContentsDataSplit.ToString(), string.Empty);

							// 入れ子データを検索して、ない場合だけ加えたい。
							if (!this.SetNode(contentsData, node.Nodes))
							{
								// The name is the key minus the node's path, with every '/'
								// removed: key "A/B/" under node "A" gives "/B/" and then "B".
								var newNode = new TreeNode(newNodeName);
								// Entries from a content listing are marked loaded and get no
								// placeholder, so expanding them never fetches children.
								newNode.Tag = new NodeElement(false, true, false, false);

								// 入れ子の一番下まできたら加える
								node.Nodes.Add(newNode);

								// フルパスをキーに、ノードをディクショナリーに追加する。
								this.nodesDictionary[newNode.FullPath] = newNode;
							}

							ret = true;
							// Once a child branch has taken the entry, the other siblings are not
							// examined.
							break;
						}
					}
				}
			}

			return ret;
		}
		/// <summary>
		/// 共通プレフィックス情報のノードがある場合は設定する。
		/// </summary>
		/// <param name="commonPrefix">共通プレフィックス情報</param>
		/// <param name="nodes">ノード</param>
		/// <returns>
		/// <c>true</c> 共通プレフィックス情報のノードがある場合：<c>true</c>
		/// </returns>
		private bool SetNode(CommonPrefix commonPrefix, TreeNodeCollection nodes)
		{
			// Same placement as the ContentsData overload, but the new node is left unloaded with
			// a placeholder, so it can be expanded to list its own children.
			var ret = false;

			foreach (var objectNode in nodes)
			{
				var node = objectNode.As<TreeNode>();
				var elem = node.Tag.As<NodeElement>();

				if (!elem.IsDummy)
				{
					var key = string.Join(string.Empty, Encoding.UTF8.GetBytes(commonPrefix.Key));
					var fullPath = string.Join(string.Empty, Encoding.UTF8.GetBytes((node.FullPath + NodeFullPathSplit).Replace(NodeFullPathSplit, ContentsDataSplit.ToString())));

					// 前方一致の場合
					if (key.StartsWith(fullPath))
					{
						// 自分の場合はなにもしない。
						if (key == fullPath)
						{
							ret = true;
						}
						else
						{
							// ファイル階層の深さにおいて、FullPathと差分の文字列を取り出しノードを作成する。
							var sb = new StringBuilder(commonPrefix.Key);

							var nodeKey = node.FullPath.Replace(NodeFullPathSplit, ContentsDataSplit.ToString());

							// Only the first nodeKey.Length characters are searched, so only the
							// leading node path is removed. A repeat of that path deeper in the
							// key is left as it is.
							sb.Replace(nodeKey, string.Empty, 0, nodeKey.Length);

							// Example: key "A/B/" under node "A" becomes "/B/" after the leading
							// "A" is removed, then "B".
							var newNodeName = sb.ToString().Replace(ContentsDataSplit.ToString(), string.Empty);

							// 入れ子データを検索して、ない場合だけ加えたい。
							if (!this.SetNode(commonPrefix, node.Nodes))
							{
								var newNode = new TreeNode(newNodeName);
								newNode.Tag = new NodeElement(false, false, false, true);

								// ダミーノードを作る。
								var dummy = new TreeNode();
								dummy.Tag = new NodeElement(false, false, true, false);

								newNode.Nodes.Add(dummy);

								// 入れ子の一番下まできたら加える
								node.Nodes.Add(newNode);

								// フルパスをキーに、ノードをディクショナリーに追加する。
								this.nodesDictionary[newNode.FullPath] = newNode;
							}

							ret = true;
							break;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// OKボタンクリック時
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void BtnOK_Click(object sender, EventArgs e)
		{
			// Runs before the form closes through the button's DialogResult of OK; Cancel leaves
			// SelectedFolder at the value set by the constructor.
			this.SelectedFolder = this.txtSelectedFolder.Text;
		}

		/// <summary>
		/// TvDocabi選択後のイベント
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void TvDocabi_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Node FullPath "A\B" gives "A/B/", the same form as keys and as the normalized
			// SelectedFolder.
			var result = this.tvDocabi.SelectedNode.FullPath.Replace(NodeFullPathSplit, ContentsDataSplit.ToString()) + ContentsDataSplit.ToString();
			var elem = e.Node.Tag.As<NodeElement>();
			if (elem.IsDummy)
			{
				// Selecting a placeholder clears the text, which disables OK.
				result = string.Empty;
			}

			this.txtSelectedFolder.Text = result;
		}

		/// <summary>
		/// TvDocabi拡張前のイベント
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void TvDocabi_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				var elem = e.Node.Tag.As<NodeElement>();
				if (elem.IsEnable)
				{
					// Already loaded nodes return at once; the finally block still restores the
					// cursor.
					return;
				}

				// ダミーが有る場合
				if (elem.HasDummy)
				{
					// ダミーを取り除く。
					this.tvDocabi.Nodes.Remove(e.Node.Nodes[0]);
					// HasDummy is cleared at once, so if the listing below fails, a later expand
					// does not remove a real child as Nodes[0].
					elem.HasDummy = false;
				}

				// Docabフォルダー取得サービスを作成
				var service = new ConfigSettingService(this.setting);

				// 最上位の場合
				if (elem.IsTop)
				{
					// Roots use the prefix-only listing of their direct sub-prefixes; SetNode
					// searches from the tree root so each prefix lands under its parent.
					var prefix = e.Node.FullPath.Replace(NodeFullPathSplit, ContentsDataSplit.ToString()) + ContentsDataSplit.ToString();

					// 直下のフォルダーを取得する。
					var listTopResult = service.GetOnlyHierarchyDocabListResult(this.bucket, prefix);
					if (!listTopResult.IsSuccess)
					{
						SystemMessageBox.ShowDialogError(listTopResult.ErrorData.ErrorMessage);
						return;
					}

					// 直下のフォルダーで回す
					foreach (CommonPrefix item in listTopResult.ListCommonPrefixResult.CommonPrefixList.Values)
					{
						this.SetNode(item, this.tvDocabi.Nodes);
					}
				}
				else
				{
					// 選択したフォルダー配下のフォルダー一覧情報を取得する。
					var docabi = service.GetDocabListResult(this.bucket, e.Node.FullPath.Replace(NodeFullPathSplit, ContentsDataSplit.ToString()) + ContentsDataSplit.ToString());

					if (docabi == null)
					{
						// Returning without marking the node loaded means the next expand lists it
						// again; the error return below behaves the same way.
						return;
					}

					if (!docabi.IsSuccess)
					{
						SystemMessageBox.ShowDialogError(docabi.ErrorData.ErrorMessage);
						return;
					}

					// フォルダー情報リストで回す
					foreach (ContentsData contentsData in docabi.ListBucketResult.ContentsDataList.Values)
					{
						// キーを分割する。
						var keySplitList = contentsData.Key.Split(ContentsDataSplit).ToList();
						keySplitList.RemoveAll(t => { return string.IsNullOrEmpty(t); });

						// フォルダーの場合
						if (contentsData.IsFolder())
						{
							this.SetNode(contentsData, this.tvDocabi.Nodes);
						}

						// 2階層以上のキャビネットの場合
						if (contentsData.IsCabinet() && 1 < keySplitList.Count)
						{
							this.SetNode(contentsData, this.tvDocabi.Nodes);
						}
					}
				}

				// Set only after a listing succeeded, so this node is never listed twice.
				elem.IsEnable = true;
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// TxtSelectedFolder文言変更後のイベント
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void TxtSelectedFolder_TextChanged(object sender, EventArgs e)
		{
			// OK can be clicked only while a path is shown; the check runs again on each text
			// change.
			this.btnOK.Enabled = !string.IsNullOrWhiteSpace(this.txtSelectedFolder.Text);
		}

		#endregion イベント制御

		#region コンポーネント初期化

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			// components is never assigned by InitializeComponent, so this branch only disposes
			// when something else has set it.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.tvDocabi = new System.Windows.Forms.TreeView();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtSelectedFolder = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tvDocabi
			// 
			this.tvDocabi.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tvDocabi.Location = new System.Drawing.Point(12, 30);
			this.tvDocabi.Name = "tvDocabi";
			this.tvDocabi.Size = new System.Drawing.Size(252, 289);
			this.tvDocabi.TabIndex = 1;
			this.tvDocabi.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TvDocabi_BeforeExpand);
			this.tvDocabi.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TvDocabi_AfterSelect);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(189, 371);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "キャンセル";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(105, 371);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(140, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "フォルダーを選択してください：";
			// 
			// txtSelectedFolder
			// 
			this.txtSelectedFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSelectedFolder.Location = new System.Drawing.Point(12, 346);
			this.txtSelectedFolder.Name = "txtSelectedFolder";
			this.txtSelectedFolder.ReadOnly = true;
			this.txtSelectedFolder.Size = new System.Drawing.Size(252, 19);
			this.txtSelectedFolder.TabIndex = 3;
			this.txtSelectedFolder.TextChanged += new System.EventHandler(this.TxtSelectedFolder_TextChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 331);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(102, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "選択中のフォルダー：";
			// 
			// TreeViewFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(276, 406);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtSelectedFolder);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tvDocabi);
			this.MinimumSize = new System.Drawing.Size(292, 444);
			this.Name = "TreeViewFrm";
			this.Text = "Docabiフォルダー選択";
			this.Load += new System.EventHandler(this.TreeViewFrm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion コンポーネント初期化

		/// <summary>
		/// ノードのエレメント
		/// </summary>
		private class NodeElement
		{
			#region コンストラクタ

			/// <summary>
			/// Initializes a new instance of the <see cref="NodeElement"/> class.
			/// </summary>
			/// <param name="isTop">最上位ノードか</param>
			/// <param name="isEnable">自分を含め拡張可能な情報まで取得済みか</param>
			/// <param name="isDummy">ダミーノードか</param>
			/// <param name="hasDummy">ダミーノードを所持したか</param>
			public NodeElement(bool isTop, bool isEnable, bool isDummy, bool hasDummy)
			{
				// Four flag sets are used: roots (top with a placeholder), placeholders (dummy),
				// prefix children (with a placeholder), and content entries (already loaded).
				this.IsTop = isTop;
				this.IsEnable = isEnable;
				this.IsDummy = isDummy;
				this.HasDummy = hasDummy;
			}

			#endregion コンストラクタ

			#region プロパティ

			/// <summary>
			/// 最上位ノードかを取得または設定します。
			/// </summary>
			/// <value>
			/// <c>true</c> if 最上位ノード; otherwise, <c>false</c>.
			/// </value>
			public bool IsTop { get; set; }

			/// <summary>
			/// 自分を含め拡張可能な情報まで取得済みかを取得または設定します。
			/// </summary>
			/// <value>
			/// <c>true</c> if 自分を含め拡張可能な情報まで取得済み; otherwise, <c>false</c>.
			/// </value>
			public bool IsEnable { get; set; }

			/// <summary>
			/// ダミーノードかを取得または設定します。
			/// </summary>
			/// <value>
			/// <c>true</c> if ダミーノード; otherwise, <c>false</c>.
			/// </value>
			public bool IsDummy { get; set; }

			/// <summary>
			/// ダミーノードを所持したかを取得または設定します。
			/// </summary>
			/// <value>
			/// <c>true</c> if ダミーノードを所持した; otherwise, <c>false</c>.
			/// </value>
			public bool HasDummy { get; set; }

			#endregion プロパティ
		}
	}
}
