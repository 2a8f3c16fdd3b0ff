# Stand-in for Unity's generate_test_runner.rb (ThrowTheSwitch), which no registry serves.
# Usage: ruby generate_test_runner.rb [-setting ...] test_file runner_file [include ...]
# Writes a runner that includes "unity.h" and the given files and runs each `void test...(void)` function.

args = ARGV.reject { |arg| arg.start_with?('-') }
test_file, runner_file, *includes = args

begin
  source = File.read(test_file)
rescue StandardError => e
  warn "cannot read test file '#{test_file}': #{e.message}"
  exit 1
end

tests = source.scan(/^\s*void\s+(test\w*)\s*\(\s*void\s*\)/).flatten

File.open(runner_file, 'w') do |runner|
  runner.puts '#include "unity.h"'
  includes.each { |inc| runner.puts "#include \"#{inc}\"" }
  runner.puts
  tests.each { |test| runner.puts "extern void #{test}(void);" }
  runner.puts
  runner.puts 'int main(void)'
  runner.puts '{'
  runner.puts "  UnityBegin(\"#{File.basename(test_file)}\");"
  tests.each { |test| runner.puts "  RUN_TEST(#{test});" }
  runner.puts '  return UnityEnd();'
  runner.puts '}'
end
