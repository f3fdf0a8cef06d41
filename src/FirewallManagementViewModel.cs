/*
 * Backs a window that lists programs allowed through the firewall and lets the user pick an
 * executable, add a rule for it, or remove the rules for every listed path. Browsing fills
 * SelectedPath, and adding a rule reads it and clears it on success. Adding and removing both go
 * through one FirewallService and change AllowedPaths only when the service reports success.
 */
using _albenix.Models;
using _albenix.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class FirewallManagementViewModel : NotifyPropertyObject
{
    public ObservableCollection<string> AllowedPaths { get; } = new ObservableCollection<string>();

    private string _selectedPath;
    public string SelectedPath
    {
        get => _selectedPath;
        set { _selectedPath = value; OnPropertyChanged(nameof(SelectedPath)); }
    }

    public ICommand BrowseCommand { get; }
    public ICommand AddRuleCommand { get; }
    public ICommand RemoveAllCommand { get; }

    private readonly FirewallService _firewallService = new FirewallService();

    public FirewallManagementViewModel(IEnumerable<string> initialPaths)
    {
        // initialPaths is enumerated at once, so passing null throws here.
        foreach (var p in initialPaths) AllowedPaths.Add(p);

        BrowseCommand = new RelayCommand((_) => BrowseFile());
        AddRuleCommand = new RelayCommand(async (_) => await AddFirewallRule());
        RemoveAllCommand = new RelayCommand(async _ => await RemoveAllRules());
    }

    private void BrowseFile()
    {
        var dialog = new OpenFileDialog { Filter = "可执行文件|*.exe", Title = "选择要允许的程序" };
        if (dialog.ShowDialog() == true)
        {
            SelectedPath = dialog.FileName;
        }
    }

    private async Task AddFirewallRule()
    {
        if (string.IsNullOrWhiteSpace(SelectedPath) || !File.Exists(SelectedPath)) return;

        var (success, _) = await _firewallService.AddProgramToFirewallAsync(SelectedPath);
        if (success)
        {
            AllowedPaths.Add(SelectedPath);
            SelectedPath = string.Empty;
        }
    }

    private async Task RemoveAllRules()
    {
        // The loop walks a copy because AllowedPaths is changed inside it; paths whose removal
        // fails stay in the list.
        foreach (var path in AllowedPaths.ToList())
        {
            var (success, _) = await _firewallService.RemoveProgramFromFirewallAsync(path);
            if (success) AllowedPaths.Remove(path);
        }
    }

}
