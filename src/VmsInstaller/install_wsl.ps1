# Turns on the Windows Subsystem for Linux; step 1 of the install runs it elevated.
# Exit codes: 0 when WSL is already on, 46789798 when it has just been turned on and Windows must
# restart, any other code on an error.
$ErrorActionPreference = 'Stop'
try {
    $feature = Get-WindowsOptionalFeature -Online -FeatureName Microsoft-Windows-Subsystem-Linux
    if ($feature.State -eq 'Enabled') {
        exit 0
    }

    $result = Enable-WindowsOptionalFeature -Online -FeatureName Microsoft-Windows-Subsystem-Linux -All -NoRestart
    if ($result.RestartNeeded) {
        exit 46789798
    }
    exit 0
}
catch {
    Write-Error $_
    exit 1
}
