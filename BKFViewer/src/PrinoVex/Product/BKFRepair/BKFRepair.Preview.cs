/*
 * Previews and selects files listed in FileGridView, in one of two modes chosen by m_DataGridFlag:
 * entries of an opened zip archive (file, m_namesofFile), or TapesSection entries read from
 * msBkUpFile. A click on column 2 wipes and recreates the AppData\TempFolder\BRASATRO folder,
 * extracts the chosen file into it, and loads it into FileBrowser. For TapesSection entries it
 * first expands LZS data when the GlobalData byte counters call for it; ZipFileView does the same
 * extraction for zip entries. Clicks on the checkbox column keep SelectedItem (zip names) or
 * selectedFiles (sections keyed by inode) in step with the grid, and mirror the check into
 * FileTable while search results are shown. The remaining handlers re-enable the form after a page
 * load, start a shell process with Message.ONLINEBUYSITE, and expose the demo and viewer flags.
 */
namespace PrinoVex.Product.BKFRepair
{
    using PrinoVex;
    using PrinoVex.Gadgets;
    using PrinoVex.Zip;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class BKFRepair : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
			{
				// Column 0 is the checkbox column; column 2 holds the file name used as the
				// SelectedItem key.
				if (e.ColumnIndex == 0)
				{
					// Committing a pending edit first makes the cell's Value show the state the
					// user just set, not the stale one.
					if (this.FileGridView.IsCurrentCellInEditMode)
					{
						this.FileGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
					}
					// The text compares against "False", so the column-2 name is added when the
					// committed cell reads unchecked and removed otherwise.
					if (this.FileGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "False")
					{
						this.SelectedItem.Add(this.FileGridView[2, e.RowIndex].Value.ToString());
					}
					else
					{
						this.SelectedItem.Remove(this.FileGridView[2, e.RowIndex].Value.ToString());
					}
				}
                // Any column other than 0, or any column while GlobalData.ExtractFlag is set, is
                // locked for editing; the checkbox branch below unlocks column 0 again when no
                // extraction runs.
                if (e.ColumnIndex != 0 || GlobalData.ExtractFlag) this.FileGridView[e.ColumnIndex, e.RowIndex].ReadOnly = true;
				Application.DoEvents();
				// In backup mode the grid is disabled during the slow extraction so further clicks
				// are ignored; the finally block always re-enables it, even after an exception.
				if (!this.m_DataGridFlag)
				{
					this.FileGridView.Enabled = false;
				}

				if ((e.ColumnIndex == 2) && (e.RowIndex >= 0))
				{
					ListDictionary GridTable = null;
					// AddFileTypes fills GridTable with the extensions that can be previewed,
					// looked up by the upper-cased extension, e.g. "report.txt" gives ".TXT".
					this.AddFileTypes(out GridTable);
					GlobalData.m_FileFirstEntry = 0;
					// The name comes from the first selected row, not from e.RowIndex, so it
					// relies on the click having selected that row.
					string FileName = this.FileGridView.SelectedRows[0].Cells["FileName"].Value as string;

					if (GridTable.Contains(Path.GetExtension(FileName).ToUpper()))
					{
						if (m_DataGridFlag)
						{
							ZipFileView(FileName);
						}
						else
						{
                            TapesSection file = null;

                            // In search mode the grid shows fileRows, whose column 5 holds the
                            // TapesSection; otherwise the section sits in the row's FileData cell.
                            if (GlobalData.SearchFlag)
                            {
                                DataRow row1 = fileRows[e.RowIndex];
                                file = (TapesSection)row1[5];
                            }
                            else
                                file = this.FileGridView.SelectedRows[0].Cells["FileData"].Value as TapesSection;

							string SourcePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
							file.Processed = false;
							file.FileSave = null;
							SourcePath = SourcePath + "\\TempFolder\\BRASATRO";

							string path = SourcePath;

                            // Deleting the whole folder leaves only the file about to be
                            // extracted; deleteFiles logs rather than throws, so a locked folder
                            // does not stop the preview.
                            if (path != null && Directory.Exists(path))
                            {
                                deleteFiles(path);
                            }
                            if (!Directory.Exists(SourcePath))
                                Directory.CreateDirectory(SourcePath);
                            // Names such as "..\x.txt" would resolve outside SourcePath, so
                            // extraction is refused with an IOException, which the outer catch
                            // logs.
                            if (!IsInsideFolder(SourcePath, SourcePath + "\\" + file.Name))
                                throw new IOException("The file name points outside the preview folder: " + file.Name);
                            file.ExtractTo(msBkUpFile, SourcePath, file);

                            file.Processed = false;

							SourcePath = SourcePath + "\\" + file.Name;

							// The counters describe the file just extracted; e.g. CompressedBytes
							// 4096 and UnCompressedBytes 10000 trigger decompression, while equal
							// values skip it.
							if (GlobalData.CompressedBytes < GlobalData.UnCompressedBytes)
							{
								try
								{
									FileStream source = null;
									StacLZS211.LZS objLZS = new StacLZS211.LZS();

									// read the content
									source = new FileStream(SourcePath, FileMode.Open, FileAccess.ReadWrite);
									// The buffer is sized by CompressedBytes and filled with the
									// whole extracted file, which LZSDecompress then expands to
									// UnCompressedBytes bytes.
									byte[] oldContent = new byte[GlobalData.CompressedBytes];
									source.Read(oldContent, 0, (int)source.Length);
									source.Flush();
									source.Close();
									source = null;

									// write the decompressed content
									source = new FileStream(SourcePath, FileMode.Create, FileAccess.ReadWrite);
									byte[] DecompContent = objLZS.LZSDecompress(oldContent, (int)GlobalData.UnCompressedBytes);
									source.Write(DecompContent, 0, DecompContent.Length);
									source.Close();
									GlobalData.CompressedBytes = 0;
									GlobalData.UnCompressedBytes = 0;
								}
								catch (Exception ex)
								{
									m_objLogFile.Error("FileGridView_CellClick()", ex);
								}
							}

							// The counters are cleared on every path, including a failed
							// decompression, so the next preview does not reuse these sizes.
							GlobalData.CompressedBytes = 0;
							GlobalData.UnCompressedBytes = 0;
							FileBrowser.Navigate(SourcePath);
							FileName = null;
                            // TempPath keeps the full path of the previewed file for the rest of
                            // the form.
                            TempPath = SourcePath;
							SourcePath = null;
						}
					}
					else
					{
						// The test is a substring match on the whole name, so "a.docx.bak" also
						// matches ".DOC"; outside demo mode nothing happens for unsupported types.
						if (FileName.ToUpper().Contains(".DOC")
							|| FileName.ToUpper().Contains(".XLS")
							|| FileName.ToUpper().Contains(".PPT")
							|| FileName.ToUpper().Contains(".PDF")
							|| FileName.ToUpper().Contains(".DOCX")
							|| FileName.ToUpper().Contains(".PPTX")
							|| FileName.ToUpper().Contains(".XLSX")
							|| FileName.ToUpper().Contains(".ODT"))
							if (this.m_IsDemoVersion)
							{
								Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
							}
					}
				}
				else
				{
					if (e.ColumnIndex == 0 && e.RowIndex >= 0)
					{
						if (!GlobalData.ExtractFlag) this.FileGridView[e.ColumnIndex, e.RowIndex].ReadOnly = false;

						// In zip mode only the removal is done here; adding names is left to the
						// dirty-state handler.
						if (m_DataGridFlag)
						{
							bool isChecked = (bool)this.FileGridView[0, e.RowIndex].Value;
							string name = this.FileGridView[2, e.RowIndex].Value.ToString();
							if (isChecked)
							{
								this.SelectedItem.Remove(name);
							}
						}
						else
						{
							DataRow row = null;
							bool isChecked = (bool)this.FileGridView[0, e.RowIndex].Value;

							// keep the main table in step with the search results
							if (GlobalData.SearchFlag)
							{
								row = fileRows[e.RowIndex];
								foreach (DataRow tableRow in FileTable.Rows)
								{
									if (tableRow.ItemArray[1].Equals(row.ItemArray[1]))
									{
										if (!(bool)tableRow[0]) tableRow[0] = true; else tableRow[0] = false;
									}
								}
							}

							// isChecked was read before the toggle, so the grid value is flipped
							// by hand here and the selection updated to match.
							if (isChecked)
							{
								this.FileGridView[0, e.RowIndex].Value = false;
								if (GlobalData.SearchFlag)
								{
									TapesSection section = (TapesSection)row[5];
									if (this.selectedFiles.ContainsValue(section))
									{
										// The loop walks a copy because removing from
										// selectedFiles while enumerating it would throw; every
										// entry with the same section Name is removed.
										foreach (KeyValuePair<int, TapesSection> entry in new List<KeyValuePair<int, TapesSection>>(this.selectedFiles))
										{
											if (section.Name == entry.Value.Name) this.selectedFiles.Remove(entry.Key);
										}
									}
								}
								else
								{
									// Outside search mode the INode cell is the selectedFiles key,
									// so removal is a direct lookup.
									int inode = (int)this.FileGridView["INode", e.RowIndex].Value;
									if (this.selectedFiles.ContainsKey(inode))
									{
										this.selectedFiles.Remove(inode);
									}
								}
							}
							else
							{
								this.FileGridView[0, e.RowIndex].Value = true;
								TapesSection section = null;
								if (GlobalData.SearchFlag)
								{
									section = (TapesSection)row[5];
								}
								else
									section = this.FileGridView["FileData", e.RowIndex].Value as TapesSection;
								int inode = (int)this.FileGridView["INode", e.RowIndex].Value;
								// The ContainsValue check skips a section already selected; an
								// inode already present under another section makes Add throw,
								// which the outer catch logs.
								if (!this.selectedFiles.ContainsValue(section)) this.selectedFiles.Add(inode, section);
							}
						}
					}
					else
					{
						// In zip mode a click on any other column previews the entry named by that
						// cell's text.
						if (m_DataGridFlag)
						{
							string FileName = this.FileGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
							ZipFileView(FileName);
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Error("FileGridView_CellClick", ex);
			}
			finally
			{				
				this.FileGridView.Enabled = true;
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void webbrowsercompletion(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Re-enables the form once FileBrowser has finished loading a document.
            this.Enabled = true;
            FileBrowser.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZipFileView(string File_Name)
        {
            string strName = null;

            try
            {
                ListDictionary GridTable1 = null;
                AddFileTypes(out GridTable1);

                // Only extensions listed by AddFileTypes are previewed; others fall through to the
                // demo-version alert below.
                if (GridTable1.Contains(Path.GetExtension(File_Name).ToUpper()))
                {
                    TempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    TempPath += "\\TempFolder\\BRASATRO";
                    string path = TempPath;

                    if (path != null && Directory.Exists(path))
                    {
                        deleteFiles(path);
                    }
                    if (!Directory.Exists(TempPath))
                    {
                        Directory.CreateDirectory(TempPath);
                    }
                    // Same containment check as the backup path, applied before any zip bytes are
                    // written.
                    if (!IsInsideFolder(TempPath, TempPath + "\\" + File_Name))
                        throw new IOException("The file name points outside the preview folder: " + File_Name);
                    TempPath = TempPath + "\\" + File_Name;

                    if (File.Exists(TempPath))
                    {
                        FileBrowser.Navigate(TempPath);
                    }
                    else
                    {
                        // The scan keeps the last entry in m_namesofFile whose text contains
                        // File_Name, e.g. "docs/a.txt" for "a.txt"; the outer loop repeats the
                        // same scan.
                        for (int next = 0; next < m_namesofFile.Count; next++)
                        {
                            for (int ch = 0; ch < m_namesofFile.Count; ch++)
                            {
                                if (m_namesofFile[ch].Contains(File_Name))
                                {
                                    strName = m_namesofFile[ch];
                                }
                            }
                        }

                        // FileEntries is keyed by the full stored entry name found above, not by
                        // the short grid name.
                        ZipFileEntry ent = file.FileEntries[strName] as ZipFileEntry;

                        string password = null;
                        // A null password is passed, so entries are read without a password.
                        byte[] FileBytes = file.GetFileContents(ent.FileName, password);

                        FileStream out1 = new FileStream(TempPath, FileMode.Create);
                        // When GetFileContents returns null, an empty file is still created and
                        // shown.
                        if (FileBytes != null)
                            out1.Write(FileBytes, 0, FileBytes.Length);
                        out1.Close();
                        FileBrowser.Navigate(TempPath);
                        Application.DoEvents();
                    }
                }
                else
                {
                    if (File_Name.ToUpper().Contains(".DOC")
                        || File_Name.ToUpper().Contains(".XLS")
                        || File_Name.ToUpper().Contains(".PPT")
                        || File_Name.ToUpper().Contains(".PDF")
                        || File_Name.ToUpper().Contains(".DOCX")
                        || File_Name.ToUpper().Contains(".PPTX")
                        || File_Name.ToUpper().Contains(".XLSX")
                        || File_Name.ToUpper().Contains(".ODT"))
                        if (this.m_IsDemoVersion)
                        {
                            Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
                        }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("ZipFileView()", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void deleteFiles(string DirPath)
        {
            try
            {
                // The recursive delete removes the folder and everything in it; failures are
                // logged and not rethrown, so callers carry on.
                Directory.Delete(DirPath, true);
            }
            catch (Exception e)
            {
                m_objLogFile.Error("deleteFiles()", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToolStrip_MainActionsTools_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        #region Bulk Extraction tool in DataGridView
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileGridView_CurrentCellDirtyStateChanged_1(object sender, DataGridViewCellEventArgs e)
        {
            // Only zip mode keeps SelectedItem here; backup-mode selection is handled in
            // FileGridView_CellClick.
            if (m_DataGridFlag)
            {
                if (this.FileGridView.IsCurrentCellDirty)
                {
                    // Committing turns the pending checkbox edit into Value, so the "True" test
                    // below sees the new state.
                    this.FileGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
                if (this.FileGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "True")
                {
                    this.SelectedItem.Add(this.FileGridView[2, e.RowIndex].Value.ToString());
                }
                else
                {
                    this.SelectedItem.Remove(this.FileGridView[2, e.RowIndex].Value.ToString());
                }
            }
        }

        #endregion

        /// <summary>
        /// Read by the preview paths to decide whether to show the registered-version alert.
        /// </summary>
        public bool m_IsDemoVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.q;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.q = value;
            }
        }

        public bool m_IsViewer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.r;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.r = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BKFRepair_Load(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void upgradeToProToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Starts iexplore.exe through the shell with Message.ONLINEBUYSITE as its argument;
            // ErrorDialog lets the shell report a start failure against this form, and the
            // exception is then swallowed.
            ProcessStartInfo pi = new ProcessStartInfo("iexplore.exe", Message.ONLINEBUYSITE);
            pi.UseShellExecute = true;
            pi.ErrorDialog = true;
            pi.ErrorDialogParentHandle = base.Handle;
            try
            {
                Process.Start(pi);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            ProcessStartInfo pi = new ProcessStartInfo("iexplore.exe", Message.ONLINEBUYSITE);
            pi.UseShellExecute = true;
            pi.ErrorDialog = true;
            pi.ErrorDialogParentHandle = base.Handle;
            try
            {
                Process.Start(pi);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            ProcessStartInfo pi = new ProcessStartInfo("iexplore.exe", Message.ONLINEBUYSITE);
            pi.UseShellExecute = true;
            pi.ErrorDialog = true;
            pi.ErrorDialogParentHandle = base.Handle;
            try
            {
                Process.Start(pi);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MenuItem_upgrade_Click(object sender, EventArgs e)
        {
            // Delegates to MenuStrip_Buy_Click with the same sender and arguments.
            this.MenuStrip_Buy_Click(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void toolStripMenuItem_upgrade_Click(object sender, EventArgs e)
        {
            ProcessStartInfo pi = new ProcessStartInfo("iexplore.exe", Message.ONLINEBUYSITE);
            pi.UseShellExecute = true;
            pi.ErrorDialog = true;
            pi.ErrorDialogParentHandle = base.Handle;
            try
            {
                Process.Start(pi);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void toolStripMenuItem8_upgrade_Click(object sender, EventArgs e)
        {
            ProcessStartInfo pi = new ProcessStartInfo("iexplore.exe", Message.ONLINEBUYSITE);
            pi.UseShellExecute = true;
            pi.ErrorDialog = true;
            pi.ErrorDialogParentHandle = base.Handle;
            try
            {
                Process.Start(pi);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from the
            // finalizer; base.Dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
